/*
 * Builds a GLOP linear program with one nonnegative area variable and one free force variable per
 * bar. Every element then adds its constraints or objective, the model is solved, and the optimal
 * areas and forces are written back onto the bars.
 */
using Dragonfly3D.General;
using Dragonfly3D.Elements;
using System;
using Google.OrTools.LinearSolver;

namespace Dragonfly3D.Solvers
{
    public class LPSolver
    {
        public LayoutStrux System { get; private set; }
        public Google.OrTools.LinearSolver.Solver SolverModel { get; private set; }
        public double ObjectiveValue { get; private set; }
        public long Iterations { get; private set; }
        public long Time { get; private set; }
        /// <summary>
        /// Indexed by position in System.Bars; Solve looks them up by bar.Index, so the two must
        /// agree.
        /// </summary>
        public Google.OrTools.LinearSolver.Variable[] Areas { get; set; }
        public Google.OrTools.LinearSolver.Variable[] Forces { get; set; }
        public LPSolver(LayoutStrux s)
        {
            this.System = s;
            SolverModel = Google.OrTools.LinearSolver.Solver.CreateSolver("GLOP");
            InitializeVariables();
        }
        public void Solve()
        {
            foreach (var element in System.Elements)
                element.AddConstraintOrObjective(this, System);

            // Sets tolerances and a 30-second time cap; any status other than OPTIMAL, a timed-out
            // run included, ends in the exception below.
            SolverModel.SetSolverSpecificParametersAsString(@"
                                                            primal_feasibility_tolerance: 1e-7
                                                            use_preprocessing: true
                                                            use_scaling: true
                                                            max_time_in_seconds: 30
                                                            ");
            var resultStatus = SolverModel.Solve();
            if (resultStatus == Google.OrTools.LinearSolver.Solver.ResultStatus.OPTIMAL)
            {
                foreach (var bar in System.Bars)
                {
                    bar.Area = Areas[bar.Index].SolutionValue();
                    bar.Nx.Value = Forces[bar.Index].SolutionValue();
                }
                // Objective value, iteration count and wall time in milliseconds are recorded only
                // on success.
                ObjectiveValue = SolverModel.Objective().Value();
                Iterations = SolverModel.Iterations();
                Time = SolverModel.WallTime();
            }
            else
            {
                // Raised for every non-optimal status, not only proven infeasibility.
                throw new global::System.SystemException("LP problem is infeasible, try again!");
            }
        }
        private void InitializeVariables()
        {
            Areas = new Google.OrTools.LinearSolver.Variable[System.Bars.Count];
            Forces = new Google.OrTools.LinearSolver.Variable[System.Bars.Count];
            for (int i = 0; i < System.Bars.Count; i++)
            {
                // Areas are bounded below by zero, while forces have no bounds and may take either
                // sign.
                Areas[i] = SolverModel.MakeNumVar(0, double.PositiveInfinity, $"a[{i}]");
                Forces[i] = SolverModel.MakeNumVar(double.NegativeInfinity, double.PositiveInfinity, $"f[{i}]");
            }
        }
    }
}
