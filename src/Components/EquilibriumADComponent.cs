/*
 * Grasshopper component that builds one EquilibriumAD target for each distinct line endpoint. Each
 * target holds that node and every bar meeting it. SolveInstance first turns each line into a Bar
 * whose ends are Node objects shared through a dictionary keyed by point. It then scans all bars
 * for each node to collect the bars attached to it. Both input lists must have data, or the
 * component outputs nothing.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Dragonfly3D.Elements;
using Dragonfly3D.General;


namespace Dragonfly3D.Components
{
    public class EquilibriumADComponent : GH_Component
    {
        public EquilibriumADComponent()
          : base("Equilibrium", "EqT",
              "Brings a set of lines into static equilibrium.",
              "Dragonfly3D", "   Geometry")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddLineParameter("Lines", "Lines", "Lines representing bars of a structure", GH_ParamAccess.list);
            pManager.AddNumberParameter("Forces", "Forces", "Initial bar internal forces", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Target", "T", "Equilibrium target for geometry step", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<EquilibriumAD> target = new List<EquilibriumAD>();
            List<Line> plines = new List<Line>();
            List<Double> forces = new List<Double>();
            if (!DA.GetDataList(0, plines))
                return;
            if (!DA.GetDataList(1, forces))
                return;

            List<Bar> bars = new List<Bar>();
            // Keys use exact Point3d equality, so endpoints that are close but not identical
            // become separate nodes.
            Dictionary<Point3d, Node> nodes = new Dictionary<Point3d, Node>();
            for (int i = 0; i < plines.Count; i++)
            {
                // If there are fewer forces than lines, the remaining lines reuse the last force;
                // with 3 lines and forces [5, 7], the bars get 5, 7 and 7.
                int ind = (forces.Count - 1 < i) ? forces.Count - 1 : i;
                var from = plines[i].From;
                var to = plines[i].To;
                // Reusing the stored Node means every bar meeting at a point refers to the same
                // Node instance.
                if (!nodes.ContainsKey(from))
                    nodes[from] = new Node(from);
                if (!nodes.ContainsKey(to))
                    nodes[to] = new Node(to);
                Bar b = new Bar(nodes[from], nodes[to], forces[ind]);
                bars.Add(b);
            }

            // Each node scans the whole bar list, so the work grows with nodes times bars.
            foreach (Node node in nodes.Values)
            {
                List<Bar> nodebars = new List<Bar>();
                foreach (Bar b in bars)
                {
                    // The test uses ||, so a bar whose two ends are both at this node is still
                    // added only once.
                    if (node.ToPoint == b.From.ToPoint || node.ToPoint == b.To.ToPoint)
                        nodebars.Add(b);
                }
                target.Add(new EquilibriumAD(node, nodebars));
            }

            DA.SetDataList(0, target);
        }

        public override GH_Exposure Exposure => GH_Exposure.primary;

        protected override System.Drawing.Bitmap Icon => Dragonfly3D.Properties.Resources.equilibrium;

        public override Guid ComponentGuid
        {
            get { return new Guid("42C80F5B-3B64-4E4B-AE5C-32878FF45C51"); }
        }
    }
}
