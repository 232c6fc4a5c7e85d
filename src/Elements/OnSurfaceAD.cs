/*
 * Penalizes a node's distance from a surface. HelpFunc projects the node's current position onto
 * the surface by its closest u, v parameters and returns half the squared distance to that point.
 * Compute turns that into value, gradient and Hessian over the node's three coordinates.
 */
using System.Collections.Generic;
using System.Linq;

using Dragonfly3D.General;
using Dragonfly3D.AD;

using Rhino.Geometry;

namespace Dragonfly3D.Elements
{
  /* Intersection of surface, "Surface"
   * , with a node of the geometry, "point"
   * "InitialPoint" is the initial position of the grometry node, not the node position variable
   * The constraint function ensures that the node position lies on the given surface*/
  public class OnSurfaceAD : GeometryElement
  {
    public Surface Surface { get; set; }
    public Point3d InitialPoint { get; set; }

    public OnSurfaceAD () { }

    public OnSurfaceAD(Surface surface, Point3d point)
    {
      InitialPoint = point;
      Surface = surface;

      Variables = new List<Variable>();
      Nodes = new List<Node>();
      Bars = new List<Bar>();

      Nodes.Add(new Node(point));

      foreach (Variable variable in Nodes[0].Variables)
        Variables.Add(variable);
    }

    public override void Compute()
    {
      // With Bars empty, the length is three, one entry per coordinate of the single node.
      var x = new double[3 + 4 * Bars.Count];
      
      for (var i = 0; i < x.Length; i++)
        x[i] = Variables[i].Value;
      
      var xd = PhantomDiff.Variables(x);

      var f = HelpFunc(xd);

      F_element = f.Value;
      G_element = f.Gradient.ToArray();
      H_element = f.Hessian.ToArray();
    }

    public override GeometryElement Clone()
    {
      return new OnSurfaceAD(Surface, InitialPoint);
    }
    
    public override List<GeometryBase> ToGeometry()
    {
      List<GeometryBase> geometries = new List<GeometryBase>();
      foreach (Node node in Nodes) geometries.Add(new Point(node.ToPoint));
      return geometries;
    }

    public override void ReassignVariables()
    {
      Variables.Clear();
      Variables.AddRange(Nodes[0].Variables);
    }

    private PhantomDiff HelpFunc (PhantomDiff[] x)
    {
      var u = 0.0;
      var v = 0.0;

      // The projection uses plain doubles, so the surface point is constant for differentiation;
      // each evaluation projects again from the node's current position.
      Surface.ClosestPoint(Nodes[0].ToPoint, out u, out v);

      var corSurfacePt = Surface.PointAt(u,v);

      var dx = x[0] - corSurfacePt.X;
      var dy = x[1] - corSurfacePt.Y;
      var dz = x[2] - corSurfacePt.Z;

      // A node at (0,0,3) above the surface point (0,0,1) gives 0.5 * 4 = 2.
      return ((dx*dx + dy*dy + dz*dz) * 0.5);
    }
  }
}
