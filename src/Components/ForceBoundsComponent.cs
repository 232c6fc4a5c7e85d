/*
 * Grasshopper component that packs an upper and a lower limit on bar forces into a ForceBounds
 * object for the layout step. Both inputs are optional. An empty input keeps its infinite default,
 * so that side of the range has no limit.
 */
using System;
using Grasshopper.Kernel;

namespace Dragonfly3D.Components
{
    public class ForceBoundsComponent : GH_Component
    {
        public ForceBoundsComponent()
          : base("Force Bounds", "ForceB",
              "Defines an upper and lower bound for allowed bar forces in the layout step.",
              "Dragonfly3D", "    Layout")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Upper Bound", "UB", "Maximum allowed bar force", GH_ParamAccess.item);
            pManager.AddNumberParameter("Lower Bound", "LB", "Minimum allowed bar force", GH_ParamAccess.item);

            pManager[0].Optional = true;
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Bound", "B", "Force bound for layout step", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Positive and negative infinity are the fallbacks when UB or LB has no data.
            Double forceUB = Double.PositiveInfinity;
            Double forceLB = Double.NegativeInfinity;

            DA.GetData(0, ref forceUB);
            DA.GetData(1, ref forceLB);

            // The constructor takes the lower bound first, the reverse of the input order. The
            // values are passed as given, without any check that LB ≤ UB.
            Dragonfly3D.Elements.ForceBounds forceBounds = new Dragonfly3D.Elements.ForceBounds(forceLB, forceUB);

            DA.SetData(0, forceBounds);
        }

        protected override System.Drawing.Bitmap Icon => Dragonfly3D.Properties.Resources.force_bound;

        public override GH_Exposure Exposure => GH_Exposure.primary;

        public override Guid ComponentGuid
        {
            get { return new Guid("4FAE3114-6C40-4094-AC8C-8B6B04E8948F"); }
        }
    }
}
