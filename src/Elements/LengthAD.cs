/*
 * Penalizes the squared difference between a two-node line's current length and a target length,
 * giving value, gradient and Hessian over the six node coordinates through automatic
 * differentiation. Compute reads the nodes' current variable values and HelpFunc builds the
 * penalty. ReassignVariables must be called after Nodes are replaced so that Variables matches
 * them.
 */
using System.Collections.Generic;
using System.Linq;
using Dragonfly3D.General;
using Dragonfly3D.AD;
using Rhino.Geometry;

namespace Dragonfly3D.Elements
{
  // A line length is represented as the euclidean norm of a line defined by two nodes
  // A target length (euclidian norm) is assigned to the line "TargetLength",
  // while a line is defined by two nodes, "Nodes"
  public class LengthAD: GeometryElement
  {
    public Line InitialLine { get; set; }
    public double TargetLength { get; set; }

    public LengthAD () { }

    public LengthAD(Rhino.Geometry.Line line, double targetLength)
    {
      InitialLine = line;
      TargetLength = targetLength;

      Nodes = new List<Node>{ new Node(line.From), new Node(line.To) };

      Bars = new List<Bar>();
      Variables = new List<Variable>();

      foreach (Node node in Nodes)
        foreach (Variable var in node.Variables)
          Variables.Add(var);
    }

    public override void Compute()
    {
      // Assumes each node contributes three coordinate variables, so X holds From x, y, z, then To
      // x, y, z.
      var dim = 3*Nodes.Count;
      var X = new double[dim];
      
      for (var i = 0; i < X.Length; i++) 
        X[i] = Variables[i].Value;

      var xd = PhantomDiff.Variables(X);

      var f = HelpFunc(xd);

      F_element = f.Value;
      G_element = f.Gradient.ToArray();
      H_element = f.Hessian.ToArray();
    }

    public override GeometryElement Clone()
    {
      // Builds new nodes from InitialLine, so the clone starts at the original positions, not the
      // current ones.
      return new LengthAD(InitialLine, TargetLength);
    }

    public override List<GeometryBase> ToGeometry()
    {
      List<GeometryBase> geometries = new List<GeometryBase>();
      var line = new Rhino.Geometry.LineCurve(InitialLine);
      geometries.Add(line);
      return geometries;
    }

    public override void ReassignVariables()
    {
      Variables.Clear();
      foreach (Node node in Nodes)
        Variables.AddRange(node.Variables);
    }

    public override string ToString()
    {
      return $"Length<{Nodes[0].Name}> <{Nodes[1].Name}>, <{TargetLength}>";
    }

    private PhantomDiff HelpFunc (PhantomDiff[] x)
    {
      var dx = (x[3]-x[0]);
      var dy = (x[4]-x[1]);
      var dz = (x[5]-x[2]);

      var length = (dx*dx + dy*dy + dz*dz).Sqrt();

      // Half the squared error: with ends (0,0,0) and (3,4,0) and TargetLength 4, length is 5 and
      // the result is 0.5.
      return ((length-TargetLength)*(length-TargetLength)*0.5);
    }

  }
}
