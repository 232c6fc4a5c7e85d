/*
 * Defines the shared base for the two structure models, which must report the force vectors at a
 * node, plus helpers that apply supports or trim a layout by bar length.
 */
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Dragonfly3D.General
{
    public abstract class Strux
    {
        protected Strux() { }
        public abstract List<Vector3d> GetResidualAtNode(Node n);
    }
    public static class Utilities
    {
        public static void ApplyGeoSupports(HashSet<BoundaryConditions.IBoundaryCondition> bcs, List<Elements.GeometryElement> elements)
        {
            // Removes every Equilibrium element whose first node lies at a support point, whatever
            // the support's fixity flags.
            foreach (var bc in bcs)
                if (bc is BoundaryConditions.Support support) 
                    elements.RemoveAll(e => e is Elements.Equilibrium eq && support.SupportNode.ToPoint == eq.Nodes[0].ToPoint);
        }
        public static void ApplyLayoutSupports(HashSet<BoundaryConditions.IBoundaryCondition> bcs, LayoutStrux str)
        {
            foreach (var bc in bcs)
            {
                if(bc is BoundaryConditions.Support support)
                {
                    if (str.NodeDict.TryGetValue(support.SupportNode.ToPoint, out var nd))
                    {
                        nd.FixTx = support.SupportNode.FixTx;
                        nd.FixTy = support.SupportNode.FixTy;
                        nd.FixTz = support.SupportNode.FixTz;
                        // Unlike ApplyBCs, a node is appended each time a support matches it, so
                        // repeated supports at one point list it more than once.
                        str.Supports.Add(nd);
                    }
                }
            }
        } 
        public static void FilterLengths(Elements.LayoutEquilibrium layoutEQ, Elements.LengthBounds lengthbounds)
        {
            // Bars shorter than LengthLB or longer than LengthUB go, and the bounds themselves are
            // kept: with bounds 1 and 3, lengths 0.5 and 3.1 are removed while 1 and 3 stay.
            // Looping over a copy lets Remove run inside the loop.
            foreach (Bar b in layoutEQ.Bars.ToList()) if (b.Length > lengthbounds.LengthUB || b.Length < lengthbounds.LengthLB) layoutEQ.Bars.Remove(b);
            // Nodes are rebuilt from the remaining bar ends, one per position, since Contains uses
            // Node.Equals. Nodes left without bars drop out.
            layoutEQ.Nodes.Clear(); //auto delete nodes
            foreach (Bar b in layoutEQ.Bars)
            {
                if(!layoutEQ.Nodes.Contains(b.From)) layoutEQ.Nodes.Add(b.From);
                if (!layoutEQ.Nodes.Contains(b.To)) layoutEQ.Nodes.Add(b.To);
            }
        }
    }
}
