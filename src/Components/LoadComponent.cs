/*
 * Builds a point-load boundary condition from a point and a force vector, for use in the BC inputs
 * of the model components.
 */
using Dragonfly3D.BoundaryConditions;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;

namespace Dragonfly3D.Components
{
    public class LoadComponent : GH_Component
    {
        public LoadComponent()
          : base("Load", "Load",
              "Defines a point load.",
              "Dragonfly3D", "     BCs")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "Pt", "Point", GH_ParamAccess.item);
            pManager.AddVectorParameter("Vector", "Vec", "Load as a vector", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Boundary Condition", "BC", "Point load as a Boundary Condition", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Declare the input variables
            Point3d point = new Point3d();
            Vector3d vector = new Vector3d();

            // Retrieve the values from the data access
            if (!DA.GetData(0, ref point)) return;
            if (!DA.GetData(1, ref vector)) return;

            // The vector is passed as its three separate components rather than as a Vector3d.
            var load = new Load(point, vector.X, vector.Y, vector.Z);
            DA.SetData(0, load);
        }

        public override GH_Exposure Exposure => GH_Exposure.primary;

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.load;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("AE22A0CA-D3D5-4A05-996D-716F9C3055A9"); }
        }
    }
}
