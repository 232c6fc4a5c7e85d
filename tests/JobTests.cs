using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Dragonfly3D.BoundaryConditions;
using Dragonfly3D.Components;
using Dragonfly3D.Elements;
using Dragonfly3D.General;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Xunit;
using static Dragonfly3D.Tests.Canvas;

namespace Dragonfly3D.Tests
{
    /// <summary>
    /// One test a job, each started at its component on the stand-in host.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void PluginLoadRegistersTheCategoryAndEveryComponentWithItsIcon()
        {
            var info = new Dragonfly3DInfo();
            Assert.Equal("Dragonfly3D", info.Name);
            Assert.Equal(new Guid("198bc489-61ad-406e-8990-f5a0dc4dda5e"), info.Id);
            Assert.Equal("1.0.0.0", info.AssemblyVersion);

            // Registration goes to the static component server, so the icon and symbol stay there
            // for any later test in the same process.
            Assert.Equal(GH_LoadingInstruction.Proceed, new Dragonfly3DInfo.DragonflyCategoryIcon().PriorityLoad());
            Assert.Equal(new Size(24, 24), Instances.ComponentServer.CategoryIcons["Dragonfly3D"].Size);
            Assert.Equal('D', Instances.ComponentServer.CategorySymbols["Dragonfly3D"]);

            var components = typeof(Dragonfly3DInfo).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(GH_Component)))
                .Select(t => (GH_Component)Activator.CreateInstance(t)).ToList();
            // Activator needs a parameterless constructor on each of the 21 component types.
            Assert.Equal(21, components.Count);
            Assert.All(components, c => Assert.Equal(new Size(24, 24), c.Icon_24x24.Size));
            Assert.All(components, c => Assert.Equal("Dragonfly3D", c.Category));
            // The Layout Options component is on the tab with no inputs or outputs yet.
            var options = components.OfType<LayoutOptionsComponent>().Single();
            Assert.Empty(options.Params.Input.Concat(options.Params.Output));
        }

        [Fact]
        public void LoadComponentMakesALoadAndNothingWithoutAVector()
        {
            var load = Solve<LoadComponent>(B, new Vector3d(1, 2, -3)).Out<Load>().Single().PointLoad;
            Assert.Equal(B, load.ToPoint);
            Assert.Equal(new[] { 1.0, 2, -3 }, load.F);

            Assert.Empty(Solve<LoadComponent>(B).Params.Output[0].VolatileData);
        }

        [Fact]
        public void SupportComponentKeepsTheFixFlags()
        {
            var support = Solve<SupportComponent>(S1, true, false, true).Out<Support>().Single().SupportNode;
            Assert.Equal(S1, support.ToPoint);
            Assert.Equal(new[] { true, false, true }, support.Fix);
        }

        [Fact]
        public void ControlNodeKeepsItsFixedCoordinatesInTheGeometryStep()
        {
            var doc = new GH_Document();
            var model = doc.Geometry(-1);
            model.Wire(0, doc.Add<LengthADComponent>(new Line(B, A), 1.5));
            // A is fixed in all three coordinates, so reaching length 1.5 moves B from z 0 down to
            // 1 − 1.5 = −0.5.
            model.Wire(1, doc.Add<ControlNodeComponent>(A, true, true, true));
            doc.Run(model);

            var strux = model.Out<GeometryStrux>().Single();
            Assert.Equal("Converged", model.Message);
            Assert.Contains(A, strux.GetNodesAsPoints());
            Assert.Equal(-0.5, strux.GetLoadPts().Single().Z, 4);
        }

        [Fact]
        public void AnInactiveControlBarForceKeepsItsValue()
        {
            var doc = new GH_Document();
            var model = doc.Geometry(-2);
            // The control bar is inactive, so S1–A keeps exactly −√0.5 while the load of −2 makes
            // the hanger force 2.
            model.Wire(1, doc.Add<ControlBarComponent>(new Line(S1, A), Diagonal, false));
            doc.Run(model);

            var forces = model.Out<GeometryStrux>().Single().Bars.Select(b => b.Nx.Value).ToList();
            Assert.Equal(Diagonal, forces[0]);
            Assert.Equal(2.0, forces[1], 4);
        }

        [Fact]
        public void EquilibriumTargetsOnePerEndPointReusingTheLastForce()
        {
            // Three lines give four distinct end points, with one target each in order of first
            // appearance; the force list has only two values, so the third line reuses 2.
            var targets = Solve<EquilibriumADComponent>(List(new Line(S1, A), new Line(B, A), new Line(S2, A)), List(1.0, 2.0)).Out<EquilibriumAD>();

            Assert.Equal(new[] { S1, A, B, S2 }, targets.Select(t => t.Nodes[0].ToPoint));
            Assert.Equal(new[] { 1.0, 2, 2 }, targets[1].Bars.Select(b => b.Nx.Value));
        }

        [Fact]
        public void LengthTargetBringsTheLineToItsLength()
        {
            var doc = new GH_Document();
            var model = doc.Add<GeometryModelComponent>(null, null, null, false, true);
            // S1–B starts at length 1 with no loads or supports, and the target stretches it to 2.
            model.Wire(0, doc.Add<LengthADComponent>(new Line(S1, B), 2.0));
            doc.Run(model);

            var nodes = model.Out<GeometryStrux>().Single().Nodes;
            Assert.Equal(2.0, (nodes[1].ToPoint - nodes[0].ToPoint).Length, 4);
        }

        [Fact]
        public void OnCurveTargetsMoveThePointsOntoTheCurve()
        {
            var doc = new GH_Document();
            var model = doc.Add<GeometryModelComponent>(null, null, null, false, true);
            // The last point starts on the curve.
            model.Wire(0, doc.Add<OnCurveComponent>(List(new Point3d(0.5, 0, 1), new Point3d(1.5, 0, -1), B), new LineCurve(S1, S2)));
            doc.Run(model);

            var points = model.Out<GeometryStrux>().Single().GetNodesAsPoints();
            Assert.Equal(new[] { 0.5, 1.5, 1 }, points.Select(p => Math.Round(p.X, 4)));
            Assert.All(points, p => Assert.Equal(0, p.Z, 4));
        }

        [Fact]
        public void OnSurfaceTargetsMoveThePointsOntoTheSurface()
        {
            var doc = new GH_Document();
            var model = doc.Add<GeometryModelComponent>(null, null, null, false, true);
            var plane = new PlaneSurface(new Point3d(0, 0, 2), new Vector3d(1, 0, 0), new Vector3d(0, 1, 0));
            // The last point starts on the surface.
            model.Wire(0, doc.Add<OnSurfaceComponent>(List(new Point3d(0.5, 0.5, 1), new Point3d(1, 2, -3), new Point3d(3, 1, 2)), plane));
            doc.Run(model);

            var points = model.Out<GeometryStrux>().Single().GetNodesAsPoints();
            Assert.Equal(new[] { 0.5, 1, 3 }, points.Select(p => Math.Round(p.X, 4)));
            Assert.All(points, p => Assert.Equal(2, p.Z, 4));
        }

        [Fact]
        public void GeometryOptionsCarryTheGivenValues()
        {
            // The five inputs map in order to Iterations, Tolerance, Damping, DynamicDamping and
            // ComputeParallel.
            var options = Solve<GeometryOptionsComponent>(3, 1e-3, 5.0, false, true).Out<GeometryStruxOptions>().Single();
            Assert.Equal((3, 1e-3, 5.0, false, true), (options.Iterations, options.Tolerance, options.Damping, options.DynamicDamping, options.ComputeParallel));
        }

        [Fact]
        public void GeometryModelPausesOnResetThenConvergesToTheChangedLoad()
        {
            var doc = new GH_Document();
            var model = doc.Geometry(-2);
            // The options set Iterations to 1 on input 5; the first solution, with Reset on,
            // leaves the model at Pause.
            model.Wire(5, doc.Add<GeometryOptionsComponent>(1));
            doc.NewSolution(false);
            Assert.Equal("Pause", model.Message);

            var solutions = doc.Run(model);
            Assert.Equal("Converged", model.Message);
            // One Newton step a solution, so the Iterations output counts the solutions.
            Assert.Equal(solutions, model.Out<int>(2).Single());
            // The hanger carries the full load of 2, and output 1, the global error, is near zero.
            Assert.Equal(2.0, model.Out<GeometryStrux>().Single().Bars[1].Nx.Value, 4);
            Assert.True(model.Out<double>(1).Single() < 1e-9);
        }

        [Fact]
        public void GroundStructureJoinsEveryPairAndLinksTheGivenLines()
        {
            var points = List(S1, B, S2, A);
            // Four points give 4·3/2 = 6 lines, one for each pair.
            Assert.Equal(6, Solve<GenerateGroundStructureComponent>(null, points).Out<Line>().Count);

            var given = new Line(new Point3d(5, 0, 0), new Point3d(6, 0, 0));
            // Two points and one given line give the pair line S1–B, then the given line, then one
            // link from each point to each end of that line: 1 + 1 + 4 = 6.
            var lines = Solve<GenerateGroundStructureComponent>(given, List(S1, B)).Out<Line>();
            Assert.Equal(new[] { new Line(S1, B), given, new Line(S1, given.From), new Line(S1, given.To), new Line(B, given.From), new Line(B, given.To) }, lines);

            // Two joined lines and a point at one of their ends: one link from each point to each
            // other end.
            var joined = Solve<GenerateGroundStructureComponent>(List(new Line(S1, B), new Line(B, S2)), List(A, S1)).Out<Line>();
            // End points S1, B and S2 count once each; A links to all three and S1 to the other
            // two, so 1 + 2 + 3 + 2 = 8 lines, with A–S1 and S1–B appearing twice.
            Assert.Equal(new[] { new Line(A, S1), new Line(S1, B), new Line(B, S2), new Line(A, S1), new Line(A, B), new Line(A, S2), new Line(S1, B), new Line(S1, S2) }, joined);
        }

        [Fact]
        public void LengthBoundsKeepOnlyLinesWithinThemInclusive()
        {
            var doc = new GH_Document();
            // Upper √2, lower 1: of the 15 pairs of the six points, 7 lines of length 1 and 4 of
            // length √2 stay, while 2 of length 2 and 2 of length √5 go; the exact comparisons
            // below need the lengths to be computed the same way.
            var model = doc.Layout(doc.Add<LengthBoundsComponent>(Math.Sqrt(2), 1.0));
            doc.NewSolution(false);

            var lengths = model.Out<Line>(2).Select(l => l.Length).ToList();
            Assert.Equal(11, lengths.Count);
            Assert.Equal(7, lengths.Count(l => l == 1));
            Assert.Equal(4, lengths.Count(l => l == Math.Sqrt(2)));
        }

        [Fact]
        public void ForceBoundsKeepTheLayoutForcesWithinThem()
        {
            // Each bound in turn holds the forces away from the optimum, where they are -0.7071 and 1;
            // a bound left empty is open.
            foreach (var (upper, lower) in new (double?, double?)[] { (10.0, -0.6), (0.6, null) })
            {
                var doc = new GH_Document();
                var model = doc.Layout(doc.Add<LengthBoundsComponent>(1.5, 0.0), doc.Add<ForceBoundsComponent>(upper, lower));
                doc.NewSolution(false);

                Assert.All(model.Out<LayoutStrux>().Single().GetBarForces(), f => Assert.InRange(f, (lower ?? double.NegativeInfinity) - 1e-9, upper.Value + 1e-9));
                Assert.True(model.Out<double>(1).Single() > 3);
            }
        }

        [Fact]
        public void LayoutModelSolvesTheLinearProgram()
        {
            var doc = new GH_Document();
            var model = doc.Layout(doc.Add<LengthBoundsComponent>(1.5, 0.0));
            doc.NewSolution(false);

            // The value 3 matches |force| × length summed over the bars: 2 × 0.7071 × √2 + 1 × 1;
            // of the 11 bars, only these three carry force.
            Assert.Equal(3, model.Out<double>(1).Single(), 6);
            Assert.Equal(11, model.Out<Line>(2).Count);
            var bars = model.Out<LayoutStrux>().Single().Bars;
            Assert.Equal(3, bars.Count(b => Math.Abs(b.Nx.Value) > 1e-6));
            // This finds a bar through Bar.Equals against a new bar with the same two end nodes.
            double Force(Point3d from, Point3d to) => bars.Single(b => b.Equals(new Bar(new Node(from), new Node(to)))).Nx.Value;
            Assert.Equal(new[] { -0.7071, 1, -0.7071 }, new[] { Force(S1, A), Force(B, A), Force(S2, A) }.Select(f => Math.Round(f, 4)));
        }

        [Fact]
        public void DeconstructModelSplitsLayoutAndGeometryModels()
        {
            var doc = new GH_Document();
            var layoutParts = doc.Add<DeconstrucModelComponent>();
            layoutParts.Wire(0, doc.Layout(doc.Add<LengthBoundsComponent>(1.5, 0.0)));
            var geometryParts = doc.Add<DeconstrucModelComponent>();
            geometryParts.Wire(0, doc.Geometry(-1));
            doc.NewSolution(false);

            foreach (var parts in new[] { layoutParts, geometryParts })
            {
                // Output 0 gives the lines, 2 the forces, 3 the load points and 4 the support
                // points; the supports are sorted by X because the assertion ignores their order.
                Assert.Equal(3, parts.Out<Line>(0).Count);
                Assert.Equal(3, parts.Out<double>(2).Count);
                Assert.Equal(new[] { B }, parts.Out<Point3d>(3));
                Assert.Equal(new[] { S1, S2 }, parts.Out<Point3d>(4).OrderBy(p => p.X));
            }
            // Output 1 gives six nodes for the layout, one for each ground-structure point, and
            // four for the geometry model.
            Assert.Equal(6, layoutParts.Out<Point3d>(1).Count);
            Assert.Equal(4, geometryParts.Out<Point3d>(1).Count);
        }

        [Fact]
        public void ForceVectorsAtANodeAreTheBarForcesAndTheLoad()
        {
            var doc = new GH_Document();
            var vectors = doc.Add<DisplayForcePolygonComponent>(null, B);
            vectors.Wire(0, doc.Geometry(-1));
            doc.NewSolution(false);

            // At B, with a load of −1, the hanger's force of 1 gives (0,0,1) and the load gives
            // (0,0,−1).
            Assert.Equal(new[] { new Vector3d(0, 0, 1), new Vector3d(0, 0, -1) }, vectors.Out<Vector3d>());
        }

        [Fact]
        public void ResidualIsZeroWhereTheNodeIsInEquilibrium()
        {
            var doc = new GH_Document();
            var model = doc.Layout(doc.Add<LengthBoundsComponent>(1.5, 0.0));
            var atLoad = doc.Add<DisplayResidualComponent>(null, B);
            atLoad.Wire(0, model);
            var atSupport = doc.Add<DisplayResidualComponent>(null, S1);
            atSupport.Wire(0, model);
            doc.NewSolution(false);

            Assert.True(atLoad.Out<Vector3d>().Single().Length < 1e-9);
            var reaction = atSupport.Out<Vector3d>().Single();
            // At S1 the bar to A carries −0.7071 along the unit vector (0.7071,0,0.7071), which
            // gives (−0.5,0,−0.5).
            Assert.Equal((-0.5, 0, -0.5), (Math.Round(reaction.X, 6), Math.Round(reaction.Y, 6), Math.Round(reaction.Z, 6)));
        }

        [Fact]
        public void ExternalForceArrowsAreKeptPerIterationAndDrawn()
        {
            var doc = new GH_Document();
            doc.Add<DisplayExternalForcesComponent>(List(S1, S2), List(new Vector3d(0, 0, -1), new Vector3d(0, 0, 2)));
            doc.NewSolution(false);

            var arrows = doc.DrawViewportWires().Arrows;
            // Each point is paired with the vector of the same iteration, and each arrow runs from
            // the point to the point plus its vector; the vector of length 2 gets an arrow size of
            // 0.4.
            Assert.Equal(new[] { new Line(S1, new Point3d(0, 0, -1)), new Line(S2, new Point3d(2, 0, 2)) }, arrows.Select(a => a.Line));
            Assert.All(arrows, a => Assert.Equal((Color.DarkGreen, 2), (a.Colour, a.Thickness)));
            Assert.Equal(0.4, arrows[1].ArrowSize, 9);
        }

        [Fact]
        public void ForceColoursFollowTheForcesWithANullBand()
        {
            var colours = Solve<ForceColorsComponent>(List(-1.0, -1e-7, -5e-8, 0.0, 5e-8, 1e-7, 2.0)).Out<Color>();
            // Magnitudes up to 5e-8 give white; from 1e-7 on, negative forces give blue and
            // positive forces give red.
            Assert.Equal(new[] { Color.Blue, Color.Blue, Color.White, Color.White, Color.White, Color.Red, Color.Red }, colours);
        }

        [Fact]
        public void RemoveZeroBarsKeepsForcesBeyondTheToleranceAndRejectsUnequalCounts()
        {
            var lines = List(new Line(S1, A), new Line(B, A), new Line(S2, A));
            // With a tolerance of 1e-5, the forces of exactly ±1e-5 are dropped, so only −2e-5,
            // strictly beyond it, is kept.
            var kept = Solve<RemoveZeroBarsComponent>(lines, List(1e-5, -2e-5, -1e-5), 1e-5);
            Assert.Equal(new[] { new Line(B, A) }, kept.Out<Line>(0));
            Assert.Equal(new[] { -2e-5 }, kept.Out<double>(1));

            var unequal = Solve<RemoveZeroBarsComponent>(lines, List(1.0));
            // The exception's message lands in RuntimeErrors, and no lines are output.
            Assert.Equal(new[] { "Number of input lines and forces is not the same." }, unequal.RuntimeErrors);
            Assert.Empty(unequal.Params.Output[0].VolatileData);
        }

        [Fact]
        public void GeometryStepRunsWithAStaticActionTargetFromAScript()
        {
            var bars = new List<Bar> { new(new Node(S1), new Node(A), Diagonal), new(new Node(B), new Node(A), 1), new(new Node(S2), new Node(A), Diagonal) };
            var action = new StaticActionAD(bars);
            var doc = new GH_Document();
            // The action goes straight into input 0 as persistent data, with no target component;
            // the options are Iterations 100, Tolerance 1e-6 and Damping 1, with both flags off.
            var model = doc.Add<GeometryModelComponent>(action, null, null, false, true, new GeometryStruxOptions(100, 1e-6, 1, false, false));
            model.Wire(1, doc.Add<ControlNodeComponent>(List(S1, S2)));
            // A cap of 1 means that only the first solution with Start runs.
            doc.Run(model, 1);

            Assert.Empty(model.RuntimeErrors);
            var strux = model.Out<GeometryStrux>().Single();
            Assert.Equal(3, strux.SystemData.F_global, 9);
            var moved = strux.Elements.Single();
            // Compute fills F_element for the single element, and it must come out below the
            // model's global value of 3.
            moved.Compute();
            Assert.True(moved.F_element < strux.SystemData.F_global);
        }
    }
}
