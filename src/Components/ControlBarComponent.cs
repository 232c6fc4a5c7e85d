/*
 * Grasshopper component that packages one bar and its initial internal force, together with a flag
 * saying whether that force is locked, as a BarVariables object for the geometry step.
 * SolveInstance reads the line, the force and the flag, turns the line into a Bar and passes all
 * three to BarVariables, which becomes the single output.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Dragonfly3D.Components
{
    public class ControlBarComponent : GH_Component
    {
        public ControlBarComponent()
          : base("Control Bar", "CntrlB",
              "Controls the internal bar force. When set true, a bar's internal force can't change.",
              "Dragonfly3D", "   Geometry")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddLineParameter("Line", "Line", "Line representing a bar", GH_ParamAccess.item);
            pManager.AddNumberParameter("Force", "Force", "Initial bar internal force", GH_ParamAccess.item);
            // Defaults to false, so the bar force stays free to change unless the flag is set.
            pManager.AddBooleanParameter("isActive", "isActive", "When set true, bar internal force can't change", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Variable Control", "VC", "Variable control for geometry step", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Line mline = new Line();
            Double initForce = 0;
            Boolean activation = false;

            // If the line or force input has no data, GetData leaves the local unchanged, so an
            // empty line and a force of 0 go into BarVariables.
            DA.GetData(0, ref mline);
            DA.GetData(1, ref initForce);
            DA.GetData(2, ref activation);

            Dragonfly3D.VariableControl.BarVariables barVariables = new Dragonfly3D.VariableControl.BarVariables(new Dragonfly3D.General.Bar(mline), initForce, activation);

            DA.SetData(0, barVariables);
        }

        /// <summary>
        /// Secondary exposure puts the component in the second group of its ribbon panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override System.Drawing.Bitmap Icon => Dragonfly3D.Properties.Resources.control_bar;

        public override Guid ComponentGuid
        {
            // Grasshopper uses this GUID to find the component in saved definitions, so it must
            // stay fixed.
            get { return new Guid("6B2AF29D-42A2-452D-ACF2-484A58C33692"); }
        }
    }
}
