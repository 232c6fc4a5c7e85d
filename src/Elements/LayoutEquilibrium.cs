using System;
using System.Collections.Generic;
using System.Linq;

using Dragonfly3D.General;
using Dragonfly3D.Solvers;

using Google.OrTools.LinearSolver;

using Rhino.Geometry;

// Represents equilibrium on LayoutElements level
// Poses constraints on node positions for the purpose of layout behaviour
namespace Dragonfly3D.Elements
{
  public class LayoutEquilibrium : LayoutElement
  {
    public LayoutEquilibrium(List<Line> lines)
    {
      Nodes = new List<Node>();
      Bars = new List<Bar>();

      foreach (Line line in lines)
      {
        // A new bar makes new nodes; Equals treats bars with the same end points in either
        // direction as one.
        var bar = new Bar(line);

        if (!Bars.Contains(bar)) Bars.Add(bar);
      }

      foreach (Bar bar in Bars)
      {
        // Nodes.Contains uses Node equality, so equal end points shared by several bars become a
        // single node.
        if (!Nodes.Contains(bar.From)) Nodes.Add(bar.From);
        if (!Nodes.Contains(bar.To)) Nodes.Add(bar.To);
      }
    }

    public override void AddConstraintOrObjective(LPSolver lpSolver, LayoutStrux str)
    {
      /* Static equilibrium constraints */
      foreach (Node node in str.Nodes)
      {
        for (var k = 0; k < 3; k++)
        {
          /* If node is fixed, no constraint is issued */
          if (node.Fix[k]) continue;

          var linearExpr = new LinearExpr();
          // For each free direction, the sum of the bar force components equals the applied load
          // F[k].
          if (node.F[k] != 0) linearExpr += -node.F[k];

          foreach(KeyValuePair<Bar,int> connectedBar in node.ConnectedBars)
          {
            Bar bar = connectedBar.Key;
            int sign = connectedBar.Value;
            // Direction is a unit vector fixed when the bar was built; the sign from ConnectedBars
            // sets which end the bar pulls toward.
            linearExpr += bar.Direction[k] * sign * lpSolver.Forces[bar.Index];
          }
          
          lpSolver.SolverModel.Add(linearExpr == 0.0);
        }
      }
      /* Area of bar is greater than /or equal to magnitude of force */
      for (var i = 0; i < str.Bars.Count; i++)
      {
        // The two constraints together give Area >= |Force|, keeping the LP linear.
        lpSolver.SolverModel.Add(lpSolver.Areas[i] >= lpSolver.Forces[i]);

        lpSolver.SolverModel.Add(lpSolver.Areas[i] >= -lpSolver.Forces[i]);
        
      }
      
    }

  }
}
