/*
 * Grasshopper component that outputs the list of vectors GetResidualAtNode returns for a model at
 * a given point. SolveInstance builds a new Node from the input point and passes that list on
 * unchanged, one vector per list item.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;

using Dragonfly3D.General;

namespace Dragonfly3D.Components
{
    public class DisplayForcePolygonComponent : GH_Component
    {
        public DisplayForcePolygonComponent()
          : base("Force Vectors", "FVec",
              "Computes the force vectors at an input point.",
              "Dragonfly3D", "Results")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Model", "M", "Model of layout or geometry step", GH_ParamAccess.item);
            pManager.AddPointParameter("Point", "Pt", "Point at which the force vectors should be computed", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddVectorParameter("Force vectors", "FVec", "a list of vectors that build the force polygon", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Strux structure = null;
            Point3d point = new Point3d();
            DA.GetData(0, ref structure);
            DA.GetData(1, ref point);
            // A new Node is built from the point for the query. DisplayResidualComponent sums this
            // same list into a single vector.
            DA.SetDataList(0, structure.GetResidualAtNode(new Node(point)));
        }

        protected override System.Drawing.Bitmap Icon => Dragonfly3D.Properties.Resources.display_res;


        public override Guid ComponentGuid
        {
            get { return new Guid("4065CEA8-720C-4884-A1E0-47B9B1598F78"); }
        }
    }
}
