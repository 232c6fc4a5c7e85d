/*
 * Wraps a maximum and a minimum bar length into a LengthBounds object. The Layout Model component
 * uses it to keep only ground-structure lines whose length lies within both limits, ends included.
 */
using Dragonfly3D.Elements;
using Grasshopper.Kernel;
using System;

namespace Dragonfly3D.Components
{
    public class LengthBoundsComponent : GH_Component
    {

        public LengthBoundsComponent()
          : base("Length Bounds", "LengthB",
              "Defines an upper and lower bound for allowed bar legnths in the layout step.",
              "Dragonfly3D", "    Layout")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Upper Bound", "UB", "Maximum allowed bar length", GH_ParamAccess.item);
            pManager.AddNumberParameter("Lower Bound", "LB", "Minimum allowed bar length", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Bound", "B", "Length bound for layout step", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Declare the input variables
            double lengthUpperBound = double.PositiveInfinity;
            double lengthLowerBound = double.NegativeInfinity;

            // Retrieve the values from the data access
            DA.GetData(0, ref lengthUpperBound);
            DA.GetData(1, ref lengthLowerBound);

            // The constructor takes the lower bound first, the reverse of the input order. The
            // values are not compared here, so a lower bound above the upper bound is passed on,
            // and with the layout step's inclusive test it keeps no line.
            var lengthBounds = new LengthBounds(lengthLowerBound, lengthUpperBound);
            DA.SetData(0, lengthBounds);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.length_bound;
            }
        }

        public override GH_Exposure Exposure => GH_Exposure.primary;

        public override Guid ComponentGuid
        {
            get { return new Guid("E74FE753-8FFE-4938-88E1-218E97E09A80"); }
        }
    }
}
