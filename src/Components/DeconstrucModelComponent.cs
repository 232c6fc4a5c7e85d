/*
 * Grasshopper component that splits a model into five parallel output lists: bar lines, node
 * points, bar forces, load points and support points. SolveInstance reads a Strux and tests its
 * runtime type. A LayoutStrux is read through getters named for leaving out null bars and null
 * forces. A GeometryStrux is read through plain getters. Any other input, including none, leaves
 * all five outputs unset.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;

using Dragonfly3D.General;

namespace Dragonfly3D.Components
{
    public class DeconstrucModelComponent : GH_Component
    {
        public DeconstrucModelComponent()
          : base("Deconstruct Model", "DeconModel",
              "Deconstructs a model into its lines, forces, load points, and support points.",
              "Dragonfly3D", " Model")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Generic parameter, so any object can arrive here. Only the two Strux subtypes tested
            // below produce output.
            pManager.AddGenericParameter("Model", "M", "Model of layout or geometry step", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddLineParameter("Lines", "Lines", "Bars of structure as lines", GH_ParamAccess.list);
            pManager.AddPointParameter("Points", "Pts", "Nodes of the structure as points", GH_ParamAccess.list);
            pManager.AddNumberParameter("Forces", "Forces", "Internal bar forces", GH_ParamAccess.list);
            pManager.AddPointParameter("Loads", "Loads", "Location of loads as points", GH_ParamAccess.list);
            pManager.AddPointParameter("Supports", "Supports", "Location of supports as points", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Strux structure = null;
            // If no model is connected, structure stays null, both type tests fail and nothing is
            // written.
            DA.GetData(0, ref structure);

            // Lines and forces come from two separate getters in each branch, so matching them up
            // by index depends on those getters skipping the same bars.
            if (structure is LayoutStrux layoutStrux)
            {
                DA.SetDataList(0, layoutStrux.GetBarsAsLinesWithoutNullBars());
                DA.SetDataList(1, layoutStrux.GetNodesAsPoints());
                DA.SetDataList(2, layoutStrux.GetBarForcesWithoutNullForces());
                DA.SetDataList(3, layoutStrux.GetLoadPts());
                DA.SetDataList(4, layoutStrux.GetSupportPts());
            }

            // This is a second independent if, not an else, so an object that passed both tests
            // would have its outputs written twice, the geometry values last.
            if (structure is GeometryStrux geometryStrux)
            {
                DA.SetDataList(0, geometryStrux.GetBarsAsLines());
                DA.SetDataList(1, geometryStrux.GetNodesAsPoints());
                DA.SetDataList(2, geometryStrux.GetBarForces());
                DA.SetDataList(3, geometryStrux.GetLoadPts());
                DA.SetDataList(4, geometryStrux.GetSupportPts());
            }
        }

        protected override System.Drawing.Bitmap Icon => Dragonfly3D.Properties.Resources.decon_model;

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        public override Guid ComponentGuid
        {
            get { return new Guid("24476D45-1E7A-4FE1-9EEA-5F00E1EC3E92"); }
        }
    }
}
