/*
 * Bounds the axial force of every bar in the layout linear program: the constructor orders the two
 * limits, and AddConstraintOrObjective adds a lower and an upper constraint per bar.
 */
using System.Collections.Generic;
using Dragonfly3D.General;
using Dragonfly3D.Solvers;
using Google.OrTools.LinearSolver;

// Poses constraints on forces within bars
namespace Dragonfly3D.Elements
{
  public class ForceBounds : LayoutElement
  {
    public double ForceLB { get; set; }
    public double ForceUB { get; set; }
    
    public ForceBounds(double lb, double ub)
    {
      Nodes = new List<Node>();
      Bars = new List<Bar>();

      // Limits given in reverse are swapped, so (5, -3) gives ForceLB -3 and ForceUB 5.
      if (lb <= ub)
      {
        ForceLB = lb;
        ForceUB = ub;
      }

      if (lb > ub)
      {
        ForceLB = ub;
        ForceUB = lb;
      }
    }

    public override void AddConstraintOrObjective(LPSolver lpSolver, LayoutStrux str)
    {
      for (var i = 0; i < str.Bars.Count; i++)
      {
        lpSolver.SolverModel.Add(lpSolver.Forces[i] >= ForceLB );

        lpSolver.SolverModel.Add(lpSolver.Forces[i] <= ForceUB);
      }
    }
  }
}
