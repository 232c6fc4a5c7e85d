/*
 * Filters paired lists of bars and internal forces, keeping each pair whose force magnitude
 * exceeds a tolerance. Lines and forces are matched by index, kept pairs stay in their original
 * order, and the two outputs always have the same length.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace Dragonfly3D.Components
{
    public class RemoveZeroBarsComponent : GH_Component
    {

        public RemoveZeroBarsComponent()
          : base("Remove Zero Bars", "0Bars",
              "Removes the bars with an internal force magnitude of zero.",
              "Dragonfly3D", "Results")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddLineParameter("Lines", "Lines", "Lines", GH_ParamAccess.list);
            pManager.AddNumberParameter("Forces", "Forces", "Forces", GH_ParamAccess.list);
            pManager.AddNumberParameter("Tolerance", "Tol", "Tolerance", GH_ParamAccess.item, 0.00001);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddLineParameter("new Lines", "nLines", "new Lines", GH_ParamAccess.list);
            pManager.AddNumberParameter("new Forces", "nForces", "new Forces", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Declare the input variables
            List<Line> initialLines = new List<Line>();
            List<double> initialForces = new List<double>();
            // Matches the default registered on the tolerance input.
            double tol = 0.00001;
            

            // Retrieve the values from the data access
            DA.GetDataList(0, initialLines);
            DA.GetDataList(1, initialForces);
            DA.GetData(2, ref tol);
            
            List<Line> editedLines = new List<Line>();
            List<double> editedForces = new List<double>();

            // Pairing by index needs equal counts; any mismatch stops the solve with an exception
            // instead of producing output.
            if (initialLines.Count == initialForces.Count)
            {
                for (int i = 0; i < initialLines.Count; i++)
                {
                    // Strict test on both sides: with tol 1e-5, forces of 1e-5 and -1e-5 are
                    // dropped, while 2e-5 and -3e-5 are kept. A negative tol keeps every bar,
                    // since any force is then either above tol or below -tol.
                    if (initialForces[i] > tol || initialForces[i] < -tol)
                    {
                        // Line and force are added together so the outputs stay aligned index for
                        // index.
                        editedLines.Add(initialLines[i]);
                        editedForces.Add(initialForces[i]);
                    }
                }
            }
            else
            {
                throw new System.SystemException("Number of input lines and forces is not the same.");
            }

            DA.SetDataList(0, editedLines);
            DA.SetDataList(1, editedForces);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.remove_0_bars;
            }
        }


        public override Guid ComponentGuid
        {
            get { return new Guid("E5C13A64-560C-4416-82E4-C839836EDB9C"); }
        }
    }
}
