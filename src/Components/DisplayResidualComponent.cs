/*
 * Grasshopper component that outputs the single residual vector at a point of a model.
 * SolveInstance builds a Node from the input point, gets the vector list from GetResidualAtNode
 * and outputs the sum of those vectors.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;

using Dragonfly3D.General;

namespace Dragonfly3D.Components
{
    public class DisplayResidualComponent : GH_Component
    {
        public DisplayResidualComponent()
          : base("Residual Vector", "ResVec",
              "Computes the residual vector required to close the force polygon at an input node",
              "Dragonfly3D", "Results")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Model", "M", "Model of layout or geometry step", GH_ParamAccess.item);
            pManager.AddPointParameter("Point", "Pt", "Point at which the residual should be computed", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddVectorParameter("Residual vector", "R", "Residual vector at the input point", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Strux structure = null;
            Point3d point = new Point3d();
            DA.GetData(0, ref structure);
            DA.GetData(1, ref point);
            List<Vector3d> res = structure.GetResidualAtNode(new Node(point));
            // Starts at zero, so an empty list gives a zero residual.
            Vector3d R_total = Vector3d.Zero;
            // The vectors are added component by component; (1,0,0) and (0,-2,0) give (1,-2,0).
            foreach (Vector3d r in res)
            {
                R_total += r;
            }
            DA.SetData(0, R_total);
        }

        protected override System.Drawing.Bitmap Icon => Dragonfly3D.Properties.Resources.disp_residual;


        public override Guid ComponentGuid
        {
            get { return new Guid("1BF70F40-5221-4D24-8E41-4B06E1064286"); }
        }
    }
}
