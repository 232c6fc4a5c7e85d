/*
 * Grasshopper component that builds a ground-structure line set. It joins every pair of input
 * points. When lines are also supplied, it adds those lines and joins every input point to each
 * distinct line endpoint. No output line is checked against the others, so a line can appear more
 * than once or in both directions, for example when a line endpoint is also one of the input
 * points.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Dragonfly3D.Components
{
    public class GenerateGroundStructureComponent : GH_Component
    {
        public GenerateGroundStructureComponent()
          : base("Generate Ground Structure", "GenGS",
              "Generates a ground structure for a given set of points and lines.",
              "Dragonfly3D", "    Layout")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddLineParameter("Lines", "Lines", "Lines incuded into the ground structure", GH_ParamAccess.list);
            pManager.AddPointParameter("Points", "Pts", "Points used to generate the ground structure", GH_ParamAccess.list);

            // Only the lines are optional. Without points the output is just the given lines, or
            // nothing at all.
            pManager[0].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddLineParameter("new Lines", "nLines", "Ground Structure for layout step", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Line> plines = new List<Line>();
            List<Point3d> pnodes = new List<Point3d>();
            List<Line> res = new List<Line>();
            DA.GetDataList(0, plines);
            DA.GetDataList(1, pnodes);

            // Both branches start with the same all-pairs loop; the second one then adds the
            // line-based links.
            if (plines.Count < 1)
            {
                // n points give n(n-1)/2 lines; 4 points give 6. Fewer than 2 points give none.
                for (int i = 0; i < pnodes.Count - 1; i++)
                {
                    for (int j = i + 1; j < pnodes.Count; j++)
                    {
                        res.Add(new Line(pnodes[i], pnodes[j]));
                    }
                }
            }
            if (plines.Count >= 1)
            {

                for (int i = 0; i < pnodes.Count - 1; i++)
                {
                    for (int j = i + 1; j < pnodes.Count; j++)
                    {
                        res.Add(new Line(pnodes[i], pnodes[j]));
                    }
                }

                // Collects each endpoint once, using exact Point3d equality through List.Contains.
                List<Point3d> plinenodes = new List<Point3d>();
                foreach (var line in plines)
                {
                    // The input lines are copied into the output unchanged.
                    res.Add(line);
                    if (!plinenodes.Contains(line.From))
                        plinenodes.Add(line.From);
                    if (!plinenodes.Contains(line.To))
                        plinenodes.Add(line.To);
                }
                // Each point is linked once to every distinct endpoint, except an endpoint at the
                // point itself.
                foreach (var pnode in pnodes)
                {
                    // With 3 points and one line whose endpoints are not among them, the output
                    // holds 3 pair lines, 1 input line and 6 point-to-endpoint lines, 10 in total.
                    foreach (var plinenode in plinenodes)
                    {
                        if (pnode != plinenode)
                            res.Add(new Line(pnode, plinenode));
                    }
                }
            }
            DA.SetDataList(0, res);
        }

        protected override System.Drawing.Bitmap Icon => Dragonfly3D.Properties.Resources.generate_GS;

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        public override Guid ComponentGuid
        {
            get { return new Guid("290542C5-C6D9-4304-BE30-1ECA02A365FD"); }
        }
    }
}
