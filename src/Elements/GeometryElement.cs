using System.Collections.Generic;
using Dragonfly3D.General;
using Rhino.Geometry;

// The GeometryElement class is the blueprint for elements types
// Such blueprinst are LengthAD, OnSurfaceAD and OnCurveAD
namespace Dragonfly3D.Elements
{
  public abstract class GeometryElement
  {
    /// <summary>
    /// Nodes, Bars and Variables are set by each constructor; the parameterless constructors leave
    /// them null.
    /// </summary>
    public List<Node> Nodes { get; set; }
    public List<Bar> Bars { get; set; }

    public List<Variable> Variables { get; set; }

    /// <summary>
    /// The results of the last Compute call, indexed in the order of Variables.
    /// </summary>
    public double F_element { get; set; }
    public double[] G_element { get; set; }
    public double[,] H_element { get; set; }

    /* Compute function generates 
     * F_element - value of the objective function associated with the element
     * G_element - gradient of the objective function associated with the element
     * H_element - hessian of the objective function associated with the element
     * It is advised that the function starts with storing variables into a double array
     * and then converting the array into PhantomDiffs (automatic differentiation) */
    public abstract void Compute();
    /// <summary>
    /// Returns a new element rebuilt from the stored inputs.
    /// </summary>
    public abstract GeometryElement Clone();
    /* Generates geometry associated with the GeometryElement */
    public abstract List<GeometryBase> ToGeometry();
    /// <summary>
    /// Rebuilds Variables from the current nodes and bars after they have been replaced.
    /// </summary>
    public abstract void ReassignVariables();
  }
}
