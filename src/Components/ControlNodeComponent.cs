/*
 * Grasshopper component that turns a point and three per-axis flags into a NodeVariables object
 * for the geometry step. SolveInstance reads the point and the X, Y and Z flags and passes them
 * straight to NodeVariables, which becomes the single output. A true flag means the point cannot
 * move along that axis. No checks or conversions are done between reading the inputs and building
 * the object.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Dragonfly3D.Components
{
    public class ControlNodeComponent : GH_Component
    {
        public ControlNodeComponent()
          : base("Control Node", "CntrlN",
              "Controls the X, Y, and Z degree of freedom of a point. When set true, a point can't move in the respective direction.",
              "Dragonfly3D", "   Geometry")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "Pt", "Point", GH_ParamAccess.item);
            // The three axis flags default to true, so an unconnected flag locks its axis.
            pManager.AddBooleanParameter("X DoF", "X", "x-direction", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Y DoF", "Y", "y-direction", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Z DoF", "Z", "z-direction", GH_ParamAccess.item, true);

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Variable Control", "VC", "Variable control for geometry step", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Point3d pt = new Point3d();
            // These start true to match the input defaults; with the defaults every axis is
            // fixed.
            Boolean xdof = true;
            Boolean ydof = true;
            Boolean zdof = true;

            // Without point data, pt stays at the origin, because new Point3d() is (0,0,0).
            DA.GetData(0, ref pt);
            DA.GetData(1, ref xdof);
            DA.GetData(2, ref ydof);
            DA.GetData(3, ref zdof);

            // The flags are passed in X, Y, Z order, matching inputs 1 to 3.
            Dragonfly3D.VariableControl.NodeVariables nodeVariables = new Dragonfly3D.VariableControl.NodeVariables(pt, xdof, ydof, zdof);

            DA.SetData(0, nodeVariables);
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override System.Drawing.Bitmap Icon => Dragonfly3D.Properties.Resources.control_node;

        public override Guid ComponentGuid
        {
            get { return new Guid("6DF058D1-1023-4AB4-942A-799A19AF5998"); }
        }
    }
}
