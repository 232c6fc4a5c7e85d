/*
 * Packs the geometry-step settings into a GeometryStruxOptions object that the Geometry Model
 * component reads from its optional options input. Each setting has a default both on the input
 * and in a local variable, so a missing input falls back to 10 iterations, tolerance 1e-6, damping
 * 100, adaptive damping on and parallel computing off.
 */
using Dragonfly3D.Elements;
using Dragonfly3D.General;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;

namespace Dragonfly3D.Components
{
    public class GeometryOptionsComponent : GH_Component
    {

        public GeometryOptionsComponent()
          : base("Geometry Options", "GeoOpt",
              "Lets you set some options for the geometry step.",
              "Dragonfly3D", " Model")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Iterations", "Iter", "Number of internal iterations before output", GH_ParamAccess.item, 10);
            pManager.AddNumberParameter("Tolerance", "Tol", "Threshold for convergence", GH_ParamAccess.item, 1e-6);
            pManager.AddNumberParameter("Damping", "Damp", "Balances speed and stability in optimization", GH_ParamAccess.item, 1.0e2);
            pManager.AddBooleanParameter("adaptive Damping", "Adaptive", "If true, damping value is adjusted dynamicaly at each iteration for faster convergence", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Parallel Computing", "Parallel", "If true, parallel computing is used to solve the geometry step", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Geometry Options", "GeoOpt", "Customized settings for the geoemtry step", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Locals repeat the registered defaults, so an input that yields no data still leaves
            // a usable value.
            int Iterations = 10;
            double Tolerance = 1e-6;
            double Damping = 100;
            bool AdaptiveDamping = true;
            bool ParallelComputing = false;

            // Retrieve the values from the data access
            DA.GetData(0, ref Iterations);
            DA.GetData(1, ref Tolerance);
            DA.GetData(2, ref Damping);
            DA.GetData(3, ref AdaptiveDamping);
            DA.GetData(4, ref ParallelComputing);

            // Argument order is damping, tolerance, iterations, adaptive, parallel, which differs
            // from the input order; the Geometry Model component's own fallback uses this same
            // constructor order.
            DA.SetData(0, new GeometryStruxOptions(Damping, Tolerance, Iterations, AdaptiveDamping, ParallelComputing));
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.geo_opt;
            }
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        public override Guid ComponentGuid
        {
            get { return new Guid("5019E771-B566-482C-A692-B287FB572E0E"); }
        }
    }
}
