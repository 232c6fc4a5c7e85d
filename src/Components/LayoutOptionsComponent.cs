/*
 * Declares a component in the Model group with no inputs or outputs, whose solve does nothing; it
 * contributes only its name, icon, secondary exposure and fixed GUID.
 */
using Grasshopper.Kernel;
using System;

namespace Dragonfly3D.Components
{
    public class LayoutOptionsComponent : GH_Component
    {

        public LayoutOptionsComponent()
          : base("Layout Options", "LayOpt",
              "Lets you set some options for the layout step.",
              "Dragonfly3D", " Model")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
        }

        /// <summary>
        /// Empty, so placing this component on the canvas produces no data.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.lay_opt;
            }
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        public override Guid ComponentGuid
        {
            get { return new Guid("06CFAA19-616F-42C7-A250-8D68D3AEEA1B"); }
        }
    }
}
