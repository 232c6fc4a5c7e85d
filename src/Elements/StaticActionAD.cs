/*
 * Computes the network's static action, the sum over bars of length times absolute axial force, as
 * a function of node coordinates and bar force variables, with gradient and Hessian from automatic
 * differentiation. The constructor deduplicates nodes, rebinds every bar to the shared node
 * instances and records each bar's end indices. It then lays out Variables as three coordinates
 * per node followed by one force per bar, and HelpFunc relies on that layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dragonfly3D.General;
using Dragonfly3D.AD;
using Rhino.Geometry;

namespace Dragonfly3D.Elements
{
  // Static action element is responsible for the static action aspect of the algorithm run
  // It stores bars of the network and the values associated with them,
  // and generates objective function and its gradient that is to be minimised
  // to achieve equlibrium at the network
  public class StaticActionAD : GeometryElement
  {
    public List<(int, int)> BarNodeIndices { get; private set; }
    public StaticActionAD () { }
    public StaticActionAD(List<Bar> bars)
    {
      Nodes = new List<Node>();
      Bars = new List<Bar>(bars);
      Variables = new List<Variable>();

      BarNodeIndices = new List<(int,int)>();

      HashSet<Node> uniqueNodes = new HashSet<Node>();

      foreach (Bar bar in Bars)
      {
        if(!uniqueNodes.Contains(bar.From)) { uniqueNodes.Add(bar.From); }
        if(!uniqueNodes.Contains(bar.To)) { uniqueNodes.Add(bar.To); }
      }

      Nodes = uniqueNodes.ToList();

      Dictionary<Node,Node> uniqueDict = Nodes.ToDictionary(node => node, node => node);

      //Assuring that the Nodes saved in the bars are references of unique nodes
      foreach (Bar bar in Bars)
      {
        // Rebinding to the kept instance makes bars that meet at a node also share its variables,
        // so moving that node moves every attached bar.
        if (uniqueDict.TryGetValue(bar.From, out var uniqueFrom))
        {
          bar.From = uniqueFrom;
        }

        if (uniqueDict.TryGetValue(bar.To, out var uniqueTo))
        {
          bar.To = uniqueTo;
        }
      }

      foreach (Bar bar in Bars)
      {
        // IndexOf runs after the rebinding, so each index points at the node whose coordinates
        // occupy x[3*index] to x[3*index+2].
        int fromNodeIndex = Nodes.IndexOf(bar.From);
        int toNodeIndex = Nodes.IndexOf(bar.To);

        BarNodeIndices.Add((fromNodeIndex, toNodeIndex));
      }

      foreach (Node node in Nodes)
        Variables.AddRange(node.Variables);
      
      foreach (Bar bar in Bars)
        Variables.Add(bar.Nx);
    }

    public override void Compute()
    {
      var x = new double[Variables.Count];
      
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
      // Bars are cloned with their own node copies; the new constructor then merges equal nodes
      // again.
      var bars = Bars.Select(bar => bar.Clone())
                                  .ToList();

      return new StaticActionAD(bars);
    }

    public override List<GeometryBase> ToGeometry()
    {
      List<GeometryBase> geometries = new List<GeometryBase>();
      foreach(Bar bar in Bars)
        geometries.Add(new LineCurve(bar.To.ToPoint, bar.From.ToPoint));
        
      return geometries;
    }

    public override void ReassignVariables()
    {
      Variables.Clear();

      foreach(Node node in Nodes)
        Variables.AddRange(node.Variables);

      foreach(Bar bar in Bars)
        Variables.Add(bar.Nx);
    }

    private PhantomDiff HelpFunc(PhantomDiff[] x)
    {
      var function = new PhantomDiff(0.0, x.Length);

      for (var i = 0; i < Bars.Count; i++)
      {
        var dx = (x[3*BarNodeIndices[i].Item2]-x[3*BarNodeIndices[i].Item1]);
        var dy = (x[1+3*BarNodeIndices[i].Item2]-x[1+3*BarNodeIndices[i].Item1]);
        var dz = (x[2+3*BarNodeIndices[i].Item2]-x[2+3*BarNodeIndices[i].Item1]);

        var length = (dx*dx + dy*dy + dz*dz).Sqrt();
        // The force of bar i sits after all node coordinates at x[3*Nodes.Count + i]; a bar from
        // (0,0,0) to (3,4,0) with force -2 adds 5 * 2 = 10.
        function += length * x[Nodes.Count*3 + i].Abs();
      }
        

      return function;
    }

  }
}
