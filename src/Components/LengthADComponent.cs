/*
 * Turns one line and a target length into a LengthAD target for the geometry step, to be wired
 * into the Geometry Model component's Targets input.
 */
using Dragonfly3D.Elements;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;

namespace Dragonfly3D.Components
{
    public class LengthADComponent : GH_Component
    {
        public LengthADComponent()
          : base("Length", "LeT",
              "Aims to reach a given bar length.",
              "Dragonfly3D", "   Geometry")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddLineParameter("Line", "Line", "Line", GH_ParamAccess.item);
            pManager.AddNumberParameter("Target length", "Length", "Target length for line", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Target", "T", "Length target for geometry step", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Declare the input variables
            Line line = new Line();
            // If an input supplies no data, GetData leaves these defaults in place: a default Line
            // and a target length of 0.
            double lineTarget = 0;

            // Retrieve the values from the data access
            DA.GetData(0, ref line);
            DA.GetData(1, ref lineTarget);

            // One target per solve; when lists are wired to these item inputs, Grasshopper calls
            // SolveInstance once per item, giving one target per line.
            var lengthAD = new LengthAD(line, lineTarget);
            DA.SetData(0, lengthAD);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.length;
            }
        }

        public override GH_Exposure Exposure => GH_Exposure.primary;

        public override Guid ComponentGuid
        {
            get { return new Guid("E0740891-8DCC-4CAC-B2C6-F358380DD968"); }
        }
    }
}
