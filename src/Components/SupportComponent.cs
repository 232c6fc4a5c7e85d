/*
 * Creates a point-support boundary condition that fixes the chosen x, y and z directions at a
 * point, for use in the BC inputs of the model components.
 */
using Dragonfly3D.BoundaryConditions;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;

namespace Dragonfly3D.Components
{
    public class SupportComponent : GH_Component
    {
        public SupportComponent()
          : base("Support", "Support",
              "Defines a point support.",
              "Dragonfly3D", "     BCs")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "Pt", "Point serving as support", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Fix X", "X", "Support in x-direction", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Fix Y", "Y", "Support in y-direction", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Fix Z", "Z", "Support in z-direction", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Boundary Condition", "BC", "Support as a Boundary Condition", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Declare the input variables
            Point3d point = new Point3d();
            // Locals mirror the input defaults, so by default a support fixes all three
            // directions.
            bool fix_x = true;
            bool fix_y = true;
            bool fix_z = true;

            // Retrieve the values from the data access
            if (!DA.GetData(0, ref point)) return;
            if (!DA.GetData(1, ref fix_x)) return;
            if (!DA.GetData(2, ref fix_y)) return;
            if (!DA.GetData(3, ref fix_z)) return;

            // Flags are passed in x, y, z order, matching the order of the inputs.
            var support = new Support(point, fix_x, fix_y, fix_z);
            DA.SetData(0, support);
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.support;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("67995A35-D48E-44A3-86BF-E77F75E71D26"); }
        }
    }
}
