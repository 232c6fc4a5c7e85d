/*
 * Represents a bar between two nodes, with an axial force variable. Length and ToLine read the
 * nodes' current positions. Direction, the direction cosines and Normal are fixed at construction
 * from the positions at that moment. Equality compares endpoint positions in either order.
 */
using System;
using Rhino.Geometry;

namespace Dragonfly3D.General
{
  public class Bar
  {
    public Node From { get; set;}
    public Node To { get; set;}
    public Vector3d Direction { get; set;} = Vector3d.Zero;
    public Vector3d Normal { get; set;} = Vector3d.ZAxis;
    public double Length
    {
      get
      {
        // Uses the first three variables of each node, so it follows node movement during solving.
        var vec = new Vector3d(
          To.Variables[0].Value - From.Variables[0].Value,
          To.Variables[1].Value - From.Variables[1].Value,
          To.Variables[2].Value - From.Variables[2].Value
        );

        return vec.Length;
      }
    }

    public Line ToLine
    {
      get 
      {
        return new Line(From.ToPoint, To.ToPoint);
      }
    }
    public Variable Nx { get; set; }
    public double InitialAxialForce { get; set; }
    public string Name { get; set; }
    public int Index { get; set; }
    public double Area { get; set; }
    public double CosX { get; set; }
    public double CosY { get; set; }
    public double CosZ { get; set; }

    public Bar () { }

    public Bar(Node a, Node b)
    {
      From = a;
      To = b;

      Nx = Variable.Create(0.0, "nx-1", true);

      InitialAxialForce = 0.0;

      SetGeometricProperties();
    }

    public Bar(Node a, Node b, double internalForce)
    {
      From = a;
      To = b;

      Nx = Variable.Create(internalForce, "nx-1", true);

      InitialAxialForce = internalForce;

      SetGeometricProperties();
    }

    public Bar(Rhino.Geometry.Line line)
    {
      From = new Node(line.From);
      To = new Node(line.To);

      Nx = Variable.Create(0.0, "nx-1", true);

      InitialAxialForce = 0.0;

      SetGeometricProperties();
    }

    /// <summary>
    /// Replaces the Nx variable object rather than setting its value, so a Variables list built
    /// earlier keeps the old one until ReassignVariables runs; the value also becomes the Reset
    /// target.
    /// </summary>
    public void SetNx(double nx)
    {
      Nx = Variable.Create(nx, "nx-1", true);
      InitialAxialForce = nx;
    }

    public Bar Clone()
    {
      // Copies the nodes and the force variable, but Area is not copied and stays at zero.
      return new Bar()
      {
        From = From.Clone(),
        To = To.Clone(),
        Nx = Nx.Clone(),
        InitialAxialForce = InitialAxialForce,
        Direction = Direction,
        Normal = Normal,
        CosX = CosX,
        CosY = CosY,
        CosZ = CosZ,
        Name = Name,
        Index = Index
      };
    }

    public void Reset()
    {
      From.Reset();
      To.Reset();

      // Restores the force to the value given at construction or by the last SetNx.
      Nx.Value = InitialAxialForce;
    }

    public override string ToString()
    {
      return Name ?? "";
    }

    public override bool Equals(object obj)
    {
      if(obj == null || GetType() != obj.GetType())
      {
        return false;
      }

      Bar other = (Bar)obj;

      bool IsEquall = false;

      // Reversed bars count as equal, so A-B and B-A are the same bar for Contains.
      if (other.From.ToPoint == From.ToPoint && other.To.ToPoint == To.ToPoint)
        IsEquall = true;

      if (other.From.ToPoint == To.ToPoint && other.To.ToPoint == From.ToPoint)
        IsEquall = true;

      return IsEquall;
    }

    public override int GetHashCode()
    {
      // A constant hash puts every bar in one bucket, so hashed collections fall back to Equals
      // for every comparison.
      return 0;
    }

    private void SetGeometricProperties()
    {
      var xDifference = To.Variables[0].Value - From.Variables[0].Value; 
      var yDifference = To.Variables[1].Value - From.Variables[1].Value;
      var zDifference = To.Variables[2].Value - From.Variables[2].Value;

      var direction = new Vector3d(xDifference,yDifference,zDifference);
      direction.Unitize();
      Direction = direction;

      CosX = Direction[0];
      CosY = Direction[1];
      CosZ = Direction[2];

      SetNormal();
    }

    private void SetNormal()
    {
      // Only an exactly vertical direction changes the normal to the Y axis, which keeps Normal
      // from being parallel to the bar; every other direction keeps the Z axis.
      if (Direction == Normal || Direction * -1 == Normal) Normal = Vector3d.YAxis;
    }

  }
}
