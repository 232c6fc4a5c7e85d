/*
 * Measures how far one node is from force equilibrium, as half the squared length of the resultant
 * of its bar forces plus its applied load. The value, gradient and Hessian of that measure come
 * from PhantomDiff. The constructor and ReassignVariables lay out Variables as the center node's
 * entries, followed for each bar by the far node's entries and the bar force. Compute reads 3 +
 * 4·bars values from that list, seeds them as PhantomDiff inputs and stores the results in the
 * element's F, G and H fields.
 */
using System;
using System.Collections.Generic;

using System.Linq;

using Dragonfly3D.General;
using Dragonfly3D.AD;
using MathNet.Numerics.LinearAlgebra.Double;
using MathNet.Numerics.LinearAlgebra;
using Rhino.Geometry;

namespace Dragonfly3D.Elements
{
    public class EquilibriumAD : Equilibrium
    {
        public EquilibriumAD()
        {

        }
        /// <summary>
        /// Paste bars to node - needs to be ordered. First bar has node as start point!
        /// </summary>
        /// <param name="n0"></param>
        /// <param name="bars"></param>
        public EquilibriumAD(Node n0, List<Bar> bars)
        {
            Variables = new List<Variable>();
            Nodes = new List<Node> { n0 };
            Bars = new List<Bar>();

            HashSet<Node> nodeSet = new HashSet<Node>();

            Bars = new List<Bar>(bars);

            nodeSet.Add(n0);
            foreach (var bar in Bars)
            {
                if (!nodeSet.Contains(bar.From))
                {
                    nodeSet.Add(bar.From);
                }

                if (!nodeSet.Contains(bar.To))
                {
                    nodeSet.Add(bar.To);
                }
            }
            // Later code reads Nodes[0] as n0 and Nodes[i + 1] as the far node of Bars[i], so the
            // layout depends on the list keeping that insertion order.
            Nodes = nodeSet.ToList();
            foreach (var variable in Nodes[0].Variables)
                Variables.Add(variable);

            // Each bar must bring exactly one new node: three bars from n0 to three distinct nodes
            // give 4 nodes and pass, while two bars ending at the same node give 2 nodes for 2
            // bars and throw.
            if (Nodes.Count - 1 == Bars.Count)
            {
                for (int i = 0; i < Bars.Count; i++)
                {
                    foreach (var variable in Nodes[i + 1].Variables)
                        Variables.Add(variable);

                    Variables.Add(Bars[i].Nx);
                }
            }
            else
                throw new ArgumentException("The number of connected nodes and forces is not the same.");
        }

        public override void Compute()
        {
            

            // Three coordinates for the center node, then four entries per bar; with 2 bars, the
            // second bar's far node sits at indices 7 to 9 and its force at 10.
            var variables = new double[3+4*Bars.Count];
            for (int i = 0; i < variables.Length; i++)
                variables[i] = Variables[i].Value;

            // Each value becomes an input whose gradient length equals the array length, matching
            // the layout of Variables.
            var x = PhantomDiff.Variables(variables);

            var res = HelpFunc(x);

            F_element = res.Value;
            G_element = res.Gradient.ToArray();
            H_element = res.Hessian.ToArray();
        }

        public override GeometryElement Clone()
        {
            var node = Nodes[0].Clone();
            var bars = Bars.Select(bar => bar.Clone()).ToList();
            return new EquilibriumAD(node, bars);
        }

        public override List<GeometryBase> ToGeometry()
        {
            var g = new List<GeometryBase>();
            foreach (var bar in Bars)
                g.Add(new LineCurve(bar.To.ToPoint, bar.From.ToPoint));

            return g;
        }

        public override void ReassignVariables()
        {
            // Rebuilds the constructor's layout from the current Nodes and Bars, throwing when
            // their counts no longer pair up.
            Variables.Clear();
            Variables.AddRange(Nodes[0].Variables);
            if (Nodes.Count - 1 == Bars.Count)
            {
                for (int i = 0; i < Bars.Count; i++)
                {
                    Variables.AddRange(Nodes[i + 1].Variables);
                    Variables.Add(Bars[i].Nx);
                }
            }
            else
            {
                throw new ArgumentException("The number of connected nodes and forces is not the same.");
            }
        }

        private PhantomDiff HelpFunc(PhantomDiff[] x)
        {
            
            var totalX = new PhantomDiff(0, x.Length);
            var totalY = new PhantomDiff(0, x.Length);
            var totalZ = new PhantomDiff(0, x.Length);

            // Adds each bar force along the unit vector from the center node toward its far node;
            // a bar of zero length divides by a zero norm.
            for (int i = 0; i < Bars.Count; i++)
            {
                var dx = x[3 + 4 * i] - x[0];
                var dy = x[4 + 4 * i] - x[1];
                var dz = x[5 + 4 * i] - x[2];
                var norm = (dx * dx + dy * dy + dz * dz).Sqrt();
                var ex = dx / norm;
                var ey = dy / norm;
                var ez = dz / norm;

                ex *= x[6 + 4 * i];
                ey *= x[6 + 4 * i];
                ez *= x[6 + 4 * i];

                totalX += ex;
                totalY += ey;
                totalZ += ez;
            }
            // Applied loads are constants, so they shift the resultant without adding derivatives.
            // Example: one bar to (2, 0, 0) with force 5 and Fx = −5 gives 2/2·5 − 5 = 0 and an
            // objective of 0.
            totalX += Nodes[0].Fx;
            totalY += Nodes[0].Fy;
            totalZ += Nodes[0].Fz;
            var eqNorm = (totalX * totalX + totalY * totalY + totalZ * totalZ) * 0.5;
            return eqNorm;
            
        }
        /// <summary>
        /// Same resultant as HelpFunc, but its length is formed with Sqrt and then squared. The
        /// derivatives therefore pass through Sqrt, whose terms divide by the resultant length and
        /// turn non-finite when that length is zero.
        /// </summary>
        private PhantomDiff HelpFuncXY(PhantomDiff[] x)
        {
            
            var totalX = new PhantomDiff(0, x.Length);
            var totalY = new PhantomDiff(0, x.Length);
            var totalZ = new PhantomDiff(0, x.Length);

            for (int i = 0; i < Bars.Count; i++)
            {
                var dx = x[3 + 4 * i] - x[0];
                var dy = x[4 + 4 * i] - x[1];
                var dz = x[5 + 4 * i] - x[2];
                var norm = (dx * dx + dy * dy + dz * dz).Sqrt();
                var ex = dx / norm;
                var ey = dy / norm;
                var ez = dz / norm;

                ex *= x[6 + 4 * i];
                ey *= x[6 + 4 * i];
                ez *= x[6 + 4 * i];

                totalX += ex;
                totalY += ey;
                totalZ += ez;
            }
            totalX += Nodes[0].Fx;
            totalY += Nodes[0].Fy;
            totalZ += Nodes[0].Fz;
            var normF = (totalX * totalX + totalY * totalY + totalZ * totalZ).Sqrt();
            var eqNorm = normF * normF * 0.5;
            return eqNorm;
            
        }
        public override string ToString()
        {
            return "eq<" + Nodes[0].Name + ">";
        }
    }
}
