/*
 * Builds and solves the layout step as a linear program. Ground-structure lines are filtered by
 * every LengthBounds among the bound inputs. The kept lines become a LayoutEquilibrium element,
 * and a LayoutStaticAction element is appended after it. The resulting LayoutStrux receives the
 * boundary conditions before an LPSolver solves it, and the model, the objective value and the
 * model's bars as lines are output.
 */
using Grasshopper.Kernel;
using Dragonfly3D.General;
using Dragonfly3D.BoundaryConditions;
using Dragonfly3D.Solvers;
using Dragonfly3D.Elements;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace Dragonfly3D.Components
{
    public class LayoutModelComponent : GH_Component
    {
        public LayoutModelComponent()
          : base("Layout Model", "Layout Model",
              "Model for layout step.",
              "Dragonfly3D", " Model")
        {
        }


        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddLineParameter("Lines", "Lines", "Lines building the ground structure for layout step", GH_ParamAccess.list);
            pManager.AddGenericParameter("Bounds", "B", "Upper and lower bounds for layout step", GH_ParamAccess.list);
            pManager.AddGenericParameter("Boundary Conditions", "BC", "Boundary conditions (loads, supports) for layout step", GH_ParamAccess.list);
            pManager.AddGenericParameter("Layout Options", "LayOpt", "Options to customize layout step", GH_ParamAccess.item);
            pManager[1].Optional = true;
            pManager[3].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Model", "M", "Model of layout step", GH_ParamAccess.item);
            pManager.AddNumberParameter("Objective value", "Obj", "Value of objective function (static action)", GH_ParamAccess.item);
            pManager.AddLineParameter("Ground Structure", "GS", "Ground structure used for layout step, excluding lines outside length bounds", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Declare the input variables
            List<Line> listOfInitialLines = new List<Line>();
            List<IBoundaryCondition> initialBCs = new List<IBoundaryCondition>();
            List<LayoutElement> layoutElements = new List<LayoutElement>();

            // Retrieve the values from the data access
            DA.GetDataList(0, listOfInitialLines);
            DA.GetDataList(1, layoutElements);
            DA.GetDataList(2, initialBCs);

            // Boundary conditions that compare equal collapse to a single entry here.
            HashSet<IBoundaryCondition> initialBCsHash = new HashSet<IBoundaryCondition>(initialBCs);

            List<Line> selectedLines = new List<Line>();
            // Only LengthBounds entries filter lines; other layout elements pass through
            // unchanged. With no LengthBounds no line is selected, and a line inside several
            // bounds is added once for each of them.
            foreach (LayoutElement element in layoutElements)
            {
                if (element is LengthBounds lengthBound)
                {
                    foreach (Line line in listOfInitialLines)
                    {
                        // Both ends are inclusive: with LB 1 and UB 3, lines of length 1, 2 and 3
                        // are kept and a line of length 3.01 is dropped.
                        if (line.Length <= lengthBound.LengthUB && line.Length >= lengthBound.LengthLB)
                        {
                            selectedLines.Add(line);
                        }
                    }
                }
            }

            // Appended after the filtering loop so the loop never sees these two; the equilibrium
            // element is given only the selected lines.
            layoutElements.Add(new LayoutEquilibrium(selectedLines));
            layoutElements.Add(new LayoutStaticAction());

            var layoutTruss = new LayoutStrux();
            layoutTruss.AddElements(layoutElements);
            layoutTruss.ApplyBCs(initialBCsHash);

            var lpSolver = new LPSolver(layoutTruss);

            // ObjectiveValue is read only after Solve has run.
            lpSolver.Solve();

            // Set the values of the data access
            DA.SetData(0, layoutTruss);
            DA.SetData(1, lpSolver.ObjectiveValue);
            // Taken from the solved model rather than from the input line list.
            DA.SetDataList(2, layoutTruss.GetBarsAsLines());
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.lay_model;
            }
        }

        public override GH_Exposure Exposure => GH_Exposure.primary;

        public override Guid ComponentGuid
        {
            get { return new Guid("8CFF6671-4D87-4C65-988D-F5D6E2817B98"); }
        }
    }
}
