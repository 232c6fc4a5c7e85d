/*
 * Checks the rules the structural library rests on: PhantomDiff derivatives against finite
 * differences, argument checks in element constructors, ordering of bounds, how models merge
 * repeated nodes and bars and place boundary conditions, bar cloning, support handling, and two
 * Grasshopper components solved inside a document. The points A, B, S1 and S2 come from the
 * statically imported Canvas. No test shares state with another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dragonfly3D.AD;
using Dragonfly3D.BoundaryConditions;
using Dragonfly3D.Components;
using Dragonfly3D.Elements;
using Dragonfly3D.General;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Xunit;
using static Dragonfly3D.Tests.Canvas;

namespace Dragonfly3D.Tests
{
    /// <summary>
    /// The rules, branches and error paths that the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Each case pairs a PhantomDiff expression with the same formula on doubles, covering a
        /// product, a quotient, a square root and a non-integer power.
        /// </summary>
        public static IEnumerable<object[]> Functions() => new (Func<PhantomDiff[], PhantomDiff>, Func<double, double, double>)[]
        {
            (v => v[0] * v[1], (x, y) => x * y),
            (v => v[0] / v[1], (x, y) => x / y),
            (v => (v[0] * v[1] + 1).Sqrt(), (x, y) => Math.Sqrt(x * y + 1)),
            (v => (v[0] - v[1] * 0.5).Pow(2.5), (x, y) => Math.Pow(x - y * 0.5, 2.5)),
        }.Select(f => new object[] { f.Item1, f.Item2 });

        [Theory]
        [MemberData(nameof(Functions))]
        public void PhantomDiffMatchesFiniteDifferences(Func<PhantomDiff[], PhantomDiff> ad, Func<double, double, double> plain)
        {
            // At this point the power case's base is 1.3 - 0.35 = 0.95 and the root's argument is
            // 1.3 * 0.7 + 1 = 1.91, so both plain formulas stay defined near it.
            double[] x = { 1.3, 0.7 };
            const double h = 1e-4;
            // F shifts variable i by di and variable j by dj; when i equals j both shifts land on
            // the same variable.
            double F(int i, double di, int j, double dj) => plain(x[0] + (i == 0 ? di : 0) + (j == 0 ? dj : 0), x[1] + (i == 1 ? di : 0) + (j == 1 ? dj : 0));

            var result = ad(PhantomDiff.Variables(x));
            Assert.Equal(plain(x[0], x[1]), result.Value, 12);
            for (int i = 0; i < 2; i++)
            {
                // The central difference (f(x+h) - f(x-h)) / 2h has error of order h², about 1e-8
                // here, inside the 1e-7 tolerance.
                Assert.Equal((F(i, h, i, 0) - F(i, -h, i, 0)) / (2 * h), result.Gradient[i], 1e-7);
                // The mixed difference [f(+,+) - f(+,-) - f(-,+) + f(-,-)] / 4h² gives each
                // Hessian entry. For i equal to j the middle terms are both f(x), so it becomes
                // (f(x+2h) - 2f(x) + f(x-2h)) / 4h², the second derivative with step 2h.
                for (int j = 0; j < 2; j++)
                    Assert.Equal((F(i, h, j, h) - F(i, h, j, -h) - F(i, -h, j, h) + F(i, -h, j, -h)) / (4 * h * h), result.Hessian[i, j], 1e-5);
            }
            // A PhantomDiff built as (1, 3) cannot be combined with this two-variable result, so
            // the product must throw.
            Assert.Throws<ArgumentException>(() => result * new PhantomDiff(1, 3));
        }

        [Fact]
        public void EquilibriumRejectsBarsThatShareAFarNode()
        {
            var n0 = new Node(A);
            var far = new Node(B);
            // Both bars run from n0 to the same far node, which the constructor must refuse.
            Assert.Throws<ArgumentException>(() => new EquilibriumAD(n0, new List<Bar> { new(n0, far, 1), new(n0, far, 2) }));
        }

        [Fact]
        public void BoundsGivenTheWrongWayRoundAreSwapped()
        {
            var length = new LengthBounds(5, -2);
            var force = new ForceBounds(5, -2);
            // Each bound type stores the smaller value as its lower bound, whatever the argument
            // order.
            Assert.Equal((-2.0, 5.0, -2.0, 5.0), (length.LengthLB, length.LengthUB, force.ForceLB, force.ForceUB));
        }

        [Fact]
        public void ModelsMergeEqualNodesAndReversedBarsAndApplyBoundaryConditionsAtNodesOnly()
        {
            // Both loads at A must add up to Fz -3. The load at (9, 9, 9) lies on no node and must
            // be dropped. The support at S1 fixes x and z.
            var bcs = new HashSet<IBoundaryCondition> { new Load(A, 0, 0, -1), new Load(A, 0, 0, -2), new Load(new Point3d(9, 9, 9), 1, 0, 0), new Support(S1, true, false, true) };

            // A-S1 is S1-A reversed, so three lines give nodes S1, A and B and two bars.
            var equilibrium = new LayoutEquilibrium(new List<Line> { new(S1, A), new(B, A), new(A, S1) });
            Assert.Equal((3, 2), (equilibrium.Nodes.Count, equilibrium.Bars.Count));
            // Each model is set up, and its conditions applied, twice over with the same input.
            var layout = new LayoutStrux();
            // The second element's A-B repeats bar B-A, so the counts must not grow.
            var layoutElements = new List<LayoutElement> { equilibrium, new LayoutEquilibrium(new List<Line> { new(A, B) }) };
            layout.AddElements(layoutElements);
            layout.AddElements(layoutElements);
            layout.ApplyBCs(bcs);
            layout.ApplyBCs(bcs);
            Assert.Equal((3, 2), (layout.Nodes.Count, layout.Bars.Count));

            var geometry = new GeometryStrux();
            // The LengthAD line A-B matches bar B-A, and the third element's A-S1 reverses the
            // first bar.
            var geometryElements = new List<GeometryElement> { new StaticActionAD(new List<Bar> { new(new Node(S1), new Node(A)), new(new Node(B), new Node(A)) }), new LengthAD(new Line(A, B), 1), new StaticActionAD(new List<Bar> { new(new Node(A), new Node(S1)) }) };
            geometry.AddElements(geometryElements);
            geometry.AddElements(geometryElements);
            geometry.ApplyBCs(bcs);
            geometry.ApplyBCs(bcs);
            Assert.Equal((3, 2, 11), (geometry.Nodes.Count, geometry.Bars.Count, geometry.Variables.Count));
            // The reversed bar of the last element is the model's, with its force variable.
            Assert.All(geometry.Elements.SelectMany(e => e.Variables), v => Assert.Same(v, geometry.Variables[v.Id_global]));

            // Both models must end with one loaded node at A carrying Fz -3, a residual whose last
            // Z is -3, and one support with the x and z fixes.
            foreach (var (strux, loads, supports) in new (Strux, List<Node>, List<Node>)[] { (layout, layout.Loads, layout.Supports), (geometry, geometry.Loads, geometry.Supports) })
            {
                Assert.Equal((A, -3.0), (loads.Single().ToPoint, loads.Single().Fz));
                Assert.Equal(-3.0, strux.GetResidualAtNode(loads.Single()).Last().Z);
                Assert.Equal(new[] { true, false, true }, supports.Single().Fix);
            }
        }

        [Fact]
        public void AClonedBarResetsToItsInitialForceAlongTheSameDirection()
        {
            var bar = new Bar(new Node(S1), new Node(A), 2);
            var clone = bar.Clone();
            clone.Nx.Value = 5;
            clone.Reset();
            // Reset returns Nx to the constructor's force of 2 and keeps the original direction.
            Assert.Equal((2.0, bar.Direction), (clone.Nx.Value, clone.Direction));
        }

        [Fact]
        public void SupportsDropTheEquilibriumAtTheirNode()
        {
            var bars = new List<Bar> { new(new Node(S1), new Node(A)) };
            // There is one equilibrium at each end of bar S1-A, plus an on-curve element at S1.
            var elements = new List<GeometryElement> { new EquilibriumAD(bars[0].From, bars), new EquilibriumAD(bars[0].To, bars), new OnCurveAD(new LineCurve(S1, A), S1) };

            Utilities.ApplyGeoSupports(new HashSet<IBoundaryCondition> { new Support(S1, true, true, true) }, elements);
            // The support at S1 removes only the equilibrium at S1. The one at A and the on-curve
            // element at S1 remain, in order.
            Assert.Equal(new[] { A, S1 }, elements.Select(e => e.Nodes[0].ToPoint));
        }

        [Fact]
        public void AnInfeasibleLayoutShowsTheSolverError()
        {
            var doc = new GH_Document();
            var model = doc.Add<LayoutModelComponent>(List(new Line(S1, A), new Line(A, S2)));
            model.Wire(1, doc.Add<LengthBoundsComponent>(2.0, 0.0));
            model.Wire(2, doc.Add<LoadComponent>(A, new Vector3d(0, 0, -1)));
            doc.NewSolution(false);

            // The solver's message must be the only runtime error, and the first output must stay
            // empty.
            Assert.Equal(new[] { "LP problem is infeasible, try again!" }, model.RuntimeErrors);
            Assert.Empty(model.Params.Output[0].VolatileData);
        }

        [Fact]
        public void ExternalForcesSkipUnusableInputAndCanEndTheArrowAtThePoint()
        {
            var doc = new GH_Document();
            doc.Add<DisplayExternalForcesComponent>(List(S1, S2, A), List(new Vector3d(0, 0, 0), new Vector3d(0, 0, 5), new Vector3d(1, 0, 0)), null, null, true);
            doc.NewSolution(false);

            // The zero vector at S1 draws no arrow. With the final flag set, each arrow starts at
            // the point minus its vector and ends at the point.
            Assert.Equal(new[] { new Line(new Point3d(2, 0, -5), S2), new Line(new Point3d(0, 0, 1), A) }, doc.DrawViewportWires().Arrows.Select(a => a.Line));
        }
    }
}
