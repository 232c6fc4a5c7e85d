/*
 * Sets the layout program's objective to minimize the sum of each bar's area variable times its
 * current length, which is material volume when areas bound the force magnitudes.
 */
using System.Collections.Generic;
using Dragonfly3D.General;
using Dragonfly3D.Solvers;
using Google.OrTools.LinearSolver;


namespace Dragonfly3D.Elements
{
  public class LayoutStaticAction : LayoutElement
  {    
    public LayoutStaticAction()
    {
      Nodes = new List<Node>();
      Bars = new List<Bar>();
    }

    public override void AddConstraintOrObjective(LPSolver lpSolver, LayoutStrux str)
    {

      Objective objective = lpSolver.SolverModel.Objective();

      for (var i = 0; i < str.Bars.Count; i++)
      {
        objective.SetCoefficient(lpSolver.Areas[i], str.Bars[i].Length);
      }

      objective.SetMinimization();
    }
  }
}
