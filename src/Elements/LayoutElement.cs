/*
 * Base for elements that add constraints or objectives to the layout linear program.
 */
using System.Collections.Generic;

using Dragonfly3D.General;
using Dragonfly3D.Solvers;

namespace Dragonfly3D.Elements
{
  public abstract class LayoutElement
  {
    public List<Node> Nodes { get; set; }
    public List<Bar> Bars { get; set; }
    public abstract void AddConstraintOrObjective(LPSolver lpSolver, LayoutStrux str);
  }
}
