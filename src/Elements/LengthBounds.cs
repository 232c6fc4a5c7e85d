using System.Collections.Generic;
using Dragonfly3D.General;
using Dragonfly3D.Solvers;

// Poses constrains on the length of bars (euclidian norm of the vector between nodes)
namespace Dragonfly3D.Elements
{
  public class LengthBounds : LayoutElement
  {
    public double LengthLB { get; set; }
    public double LengthUB { get; set; }

    public LengthBounds(double lb, double ub)
    {
      Nodes = new List<Node>();
      Bars = new List<Bar>();

      // Swapped bounds are accepted: (5, -2) becomes LB -2 and UB 5.
      if (lb <= ub)
      {
        LengthLB = lb;
        LengthUB = ub;
      }

      if (lb > ub)
      {
        LengthLB = ub;
        LengthUB = lb;
      }
    }

    /// <summary>
    /// This adds no constraint to the solver: the Layout Model filters the lines by these bounds.
    /// </summary>
    public override void AddConstraintOrObjective(LPSolver lpSolver, LayoutStrux str)
    {
    }
  }
}
