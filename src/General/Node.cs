/*
 * Represents a structure node whose position lives in three coordinate variables, so ToPoint
 * always reflects their current values. Fixity flags and force are each a three-item array with
 * per-axis accessors. ConnectedBars maps each meeting bar to a sign. Equality is by current
 * position.
 */
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Dragonfly3D.General
{
    public class Node
    {
        public List<Variable> Variables { get; set; }
        public string Name {get; set;}
        public int Index {get; set;}
        public Point3d StartPosition { get; set; }

        #region Fix
        public bool[] Fix        { get;  set; }
        public bool FixTx { get => Fix[0]; set => Fix[0] = value; }
        public bool FixTy { get => Fix[1]; set => Fix[1] = value; }
        public bool FixTz { get => Fix[2]; set => Fix[2] = value; }

        #endregion Fix

        #region Force
        public double[] F        { get;  set; }
        public double Fx { get => F[0]; set => F[0] = value; }
        public double Fy { get => F[1]; set => F[1] = value; }
        public double Fz { get => F[2]; set => F[2] = value; }
        #endregion Force

        public Dictionary<Bar, int> ConnectedBars { get; set; } = new();

        /// <summary>
        /// Leaves Variables, Fix and F null, so the axis accessors and ToPoint throw until those
        /// are set, as Clone does.
        /// </summary>
        public Node(){}

        public Node(double x, double y, double z)
        {
            Variables = new(){ Variable.Create(x,"X-1"),
                               Variable.Create(y,"Y-1"),
                               Variable.Create(z,"Z-1")};
            F         = new double[3];
            Fix       = new bool[3];
            // StartPosition is the position at construction, which Reset restores.
            StartPosition = ToPoint;
        }
        public Node(Point3d p)
        {
            Variables = new(){ Variable.Create(p.X, "X-1"),
                               Variable.Create(p.Y,"Y-1"),
                               Variable.Create(p.Z,"Z-1")};
            F         = new double[3];
            Fix       = new bool[3];
            StartPosition = ToPoint;
        }

        public Node Clone() 
        { 
            // Variables, Fix and F are copied deeply. StartPosition and ConnectedBars are not, so
            // the clone starts at the origin for Reset and with an empty bar map.
            return new Node
            {
                Variables = new List<Variable>(Variables.Select(v => v.Clone())),
                Name = Name, Index = Index,
                Fix = (bool[])Fix.Clone(),
                F = (double[])F.Clone()
            }; 
        }

        public void Reset()
        {
            Variables[0].Value = StartPosition.X;
            Variables[1].Value = StartPosition.Y;
            Variables[2].Value = StartPosition.Z;
        }

        public Point3d ToPoint => new ( Variables[0].Value, Variables[1].Value, Variables[2].Value );

        public override string ToString() => $"{Name}_({ToPoint})";

        public override bool Equals(object? obj)
        {
            if (obj == null || !GetType().Equals(obj.GetType())) return false;
            else
            {
                Node p = (Node)obj;
                return ToPoint == p.ToPoint ;
            }
        }
        /// <summary>
        /// A constant hash stays consistent with Equals while a node's variables move it, at the
        /// cost of every node sharing one hash bucket.
        /// </summary>
        public override int GetHashCode() => 0;

    }
}
