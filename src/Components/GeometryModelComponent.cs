/*
 * Runs an iterative geometry solve inside Grasshopper, one batch of solver steps per solution
 * pass. Each pass reads targets, variable controls and boundary conditions. On Reset it builds a
 * fresh GeometryStrux from cloned elements. While Start/Stop is true it calls Solve up to the
 * configured number of times, stopping early once the L2 norm of the global gradient falls below
 * the tolerance. The model, gradient norm, tolerance and run flag live in fields so they survive
 * between passes, and AfterSolveInstance uses them to schedule the next pass until convergence or
 * until the run flag is turned off.
 */
using Grasshopper.Kernel;
using Dragonfly3D;
using System.Linq;
using Dragonfly3D.General;
using Dragonfly3D.VariableControl;
using Dragonfly3D.Elements;
using Dragonfly3D.BoundaryConditions;
using Dragonfly3D.Solvers;
using System.Collections.Generic;
using System;
using System.Diagnostics;

namespace Dragonfly3D.Components
{
    public class GeometryModelComponent : GH_Component
    {
        /// <summary>
        /// Read from the Start/Stop input on every pass, but forced to false on a reset pass so
        /// that pass neither solves nor schedules a follow-up.
        /// </summary>
        private bool runSimulation = false;
        private bool reset = false;
        /// <summary>
        /// Kept between passes because AfterSolveInstance compares this norm with the tolerance to
        /// decide whether to schedule another pass; when a pass does not run, the value from the
        /// last run remains.
        /// </summary>
        private double grad_value; //global gradient value
        private double tolerance;

        private Stopwatch stopwatch; // as a field of the class

        /// <summary>
        /// Holds the model across passes so each pass continues from where the last one stopped; it
        /// is replaced only on Reset, so before the first reset no elements have been added to it
        /// by this component.
        /// </summary>
        private GeometryStrux structuralSystem = new GeometryStrux();

        public GeometryModelComponent()
          : base("Geometry Model", "Geometry Model",
              "Model for geometry step.",
              "Dragonfly3D", " Model")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Targets", "T", "Design targets", GH_ParamAccess.list);
            pManager.AddGenericParameter("Variable Controls", "VC", "Variable controls", GH_ParamAccess.list);
            pManager.AddGenericParameter("Boundary Conditions", "BC", "Boundary conditions (loads, supports) for geometry step", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Start/Stop", "Start/Stop", "When false, simulation is stopped. When true, simulation runs", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Reset", "Reset", "When true, simulation is reset to inital state", GH_ParamAccess.item, false);
            pManager.AddGenericParameter("Geometry Options", "GeoOpt", "Options to customize geometry step", GH_ParamAccess.item);
            pManager[0].Optional = true;
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[5].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Model", "M", "Model of geometry step", GH_ParamAccess.item);
            pManager.AddNumberParameter("Global Error", "Err", "Global Error of simulation", GH_ParamAccess.item);
            pManager.AddNumberParameter("Iterations", "Iter", "Number of iterations", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Time", "t", "Time until convergence in milliseconds", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<GeometryElement> geoElements = new List<GeometryElement>();
            List<IVariableControl> variableControls = new List<IVariableControl>();
            List<IBoundaryCondition> boundaryConditions = new List<IBoundaryCondition>();

            // Fallback when the optional Geometry Options input is empty: by the argument order
            // used in GeometryOptionsComponent this means damping 100, tolerance 1e-6, 10
            // iterations, and adaptive damping and parallel computing both on.
            GeometryStruxOptions geometryOptions = new GeometryStruxOptions(100.0, 1e-6, 10, true, true);

            DA.GetDataList(0, geoElements);
            DA.GetDataList(1, variableControls);
            DA.GetDataList(2, boundaryConditions);
            DA.GetData(3, ref runSimulation);
            DA.GetData(4, ref reset);
            DA.GetData(5, ref geometryOptions);


            // Retrieve the values from the data access
            HashSet<IVariableControl> variableControlsHashSet = new HashSet<IVariableControl>(variableControls);
            // Sets collapse controls and conditions that compare equal, so each is applied once.
            HashSet<IBoundaryCondition> boundaryConditionsHashSet = new HashSet<IBoundaryCondition>(boundaryConditions);

            // Runs on the incoming elements before they are cloned, dropping the equilibrium
            // targets at supported nodes.
            Utilities.ApplyGeoSupports(boundaryConditionsHashSet, geoElements);

            // The reset branch builds the model from these clones rather than from the incoming
            // instances.
            List<GeometryElement> newGeoElements = geoElements.Select(e => e.Clone()).ToList(); //copy new entries

            if (reset)
            {
                structuralSystem = new GeometryStrux();
                structuralSystem.AddElements(newGeoElements);
                structuralSystem.ApplyBCs(boundaryConditionsHashSet);
                structuralSystem.ApplyVariableControl(variableControlsHashSet);
                // Stops this pass from solving, so a reset only rebuilds and outputs the initial
                // model; the next pass reads Start/Stop again.
                runSimulation = false;
            }

            // The reported time covers only this pass's solve loop, not the whole run to
            // convergence; on a paused pass nothing is solved between start and stop.
            stopwatch = new System.Diagnostics.Stopwatch(); // Create a new stopwatch
            stopwatch.Start(); // Start measuring time

            if (runSimulation)
            {
                // Per-pass cap: with Iterations = 10 and the norm dropping below tolerance after
                // the 4th Solve, the loop runs 4 times; if it never drops, 10 steps run and the
                // next scheduled pass carries on.
                int numberOfIterations = geometryOptions.Iterations;
                int i = 0;
                tolerance = geometryOptions.Tolerance;

                var solver = new NewtonRaphson(geometryOptions);

                while (i < numberOfIterations) // maximum number of iterations
                {
                    structuralSystem.Solve(solver);
                    i++;

                    //update gradient value must be after solve
                    grad_value = structuralSystem.SystemData.G_global.L2Norm();

                    if (grad_value < tolerance) // threshold defined by tolerance
                        break;
                }

                // Rechecks the norm because the loop also ends when the iteration cap is reached
                // without convergence.
                if (grad_value < tolerance)
                    Message = "Converged";
                else
                    Message = "Computing...";
            }
            else
                Message = "Pause";

            stopwatch.Stop(); // Stop measuring time

            // Set the values of the data access
            DA.SetData(0, structuralSystem);
            // Global Error is taken from SystemData.F_global, while the stopping test above uses
            // G_global.
            DA.SetData(1, structuralSystem.SystemData.F_global);
            // The iteration count comes from SystemData, not from the local loop counter i.
            DA.SetData(2, structuralSystem.SystemData.Iterations);
            DA.SetData(3, stopwatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Runs after each pass: if the run flag is on and the last norm is still at or above
        /// tolerance, it asks the document for another solution so solving continues without user
        /// input.
        /// </summary>
        protected override void AfterSolveInstance()
        {
            GH_Document doc = OnPingDocument();
            if (doc == null) return;

            // if running and value is not below tolerance
            if (runSimulation && grad_value >= tolerance)
            {
                if (runSimulation && grad_value >= tolerance) //global gradient value bigger than tol
                {
                    // Schedule the component for another solution pass
                    GH_Document.GH_ScheduleDelegate callback = new GH_Document.GH_ScheduleDelegate(ScheduleCallback);
                    // Delay of 1 ms; when the scheduled solution starts, the callback expires this
                    // component so it is solved again within that solution.
                    doc.ScheduleSolution(1, callback);
                }
            }
        }

        private void ScheduleCallback(GH_Document doc)
        {
            // False skips an immediate recompute; the scheduled document solution then recomputes
            // the expired component.
            ExpireSolution(false);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.geo_model;
            }
        }

        public override GH_Exposure Exposure => GH_Exposure.primary;

        public override Guid ComponentGuid
        {
            get { return new Guid("EBD9964F-296E-421E-BB6D-1855D18A72F3"); }
        }
    }
}
