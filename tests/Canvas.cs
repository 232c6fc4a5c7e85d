using System;
using System.Collections.Generic;
using System.Linq;
using Dragonfly3D.Components;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Xunit;

namespace Dragonfly3D.Tests
{
    /// <summary>
    /// Wires components on a stand-in document as a user wires the canvas, and the two small
    /// definitions that the tests share.
    /// </summary>
    static class Canvas
    {
        public static readonly Point3d S1 = new(0, 0, 0), S2 = new(2, 0, 0), A = new(1, 0, 1), B = new(1, 0, 0);
        public static readonly double Diagonal = -Math.Sqrt(0.5);

        /// <summary>
        /// Adds a component with the values set on its inputs, in order; List(...) sets a list and
        /// null leaves the input as it is.
        /// </summary>
        public static T Add<T>(this GH_Document doc, params object[] inputs) where T : GH_Component, new()
        {
            var component = new T();
            doc.AddObject(component);
            for (int i = 0; i < inputs.Length; i++)
                if (inputs[i] != null) component.Params.Input[i].SetPersistentData(inputs[i] as object[] ?? new[] { inputs[i] });
            return component;
        }

        public static object List(params object[] values) => values;

        public static T Solve<T>(params object[] inputs) where T : GH_Component, new()
        {
            var doc = new GH_Document();
            var component = doc.Add<T>(inputs);
            doc.NewSolution(false);
            return component;
        }

        public static void Wire(this GH_Component to, int input, GH_Component from, int output = 0) => to.Params.Input[input].AddSource(from.Params.Output[output]);

        public static List<T> Out<T>(this GH_Component component, int output = 0) => component.Params.Output[output].VolatileData.Cast<T>().ToList();

        /// <summary>
        /// Six points, ground structure, supports at S1 and S2 and a unit load down at B.
        /// </summary>
        public static LayoutModelComponent Layout(this GH_Document doc, params GH_Component[] bounds)
        {
            var model = doc.Add<LayoutModelComponent>();
            model.Wire(0, doc.Add<GenerateGroundStructureComponent>(null, List(S1, B, S2, new Point3d(0, 0, 1), A, new Point3d(2, 0, 1))));
            foreach (var bound in bounds) model.Wire(1, bound);
            model.Wire(2, doc.Add<SupportComponent>(List(S1, S2)));
            model.Wire(2, doc.Add<LoadComponent>(B, new Vector3d(0, 0, -1)));
            return model;
        }

        /// <summary>
        /// The layout's result as equilibrium targets, supports held by Control Node, a load of
        /// loadZ at B; Reset is on.
        /// </summary>
        public static GeometryModelComponent Geometry(this GH_Document doc, double loadZ)
        {
            var model = doc.Add<GeometryModelComponent>(null, null, null, false, true);
            model.Wire(0, doc.Add<EquilibriumADComponent>(List(new Line(S1, A), new Line(B, A), new Line(S2, A)), List(Diagonal, 1.0, Diagonal)));
            model.Wire(1, doc.Add<ControlNodeComponent>(List(S1, S2)));
            model.Wire(2, doc.Add<SupportComponent>(List(S1, S2)));
            model.Wire(2, doc.Add<LoadComponent>(B, new Vector3d(0, 0, loadZ)));
            return model;
        }

        /// <summary>
        /// One solution with Reset, then Start, with the solutions the model schedules until it
        /// converges; returns how many solutions ran with Start.
        /// </summary>
        public static int Run(this GH_Document doc, GeometryModelComponent model, int cap = 200)
        {
            doc.NewSolution(false);
            model.Params.Input[4].SetPersistentData(false);
            model.Params.Input[3].SetPersistentData(true);
            doc.NewSolution(false);
            Assert.Empty(model.RuntimeErrors);
            var solutions = 1;
            while (solutions < cap && model.Message != "Converged" && doc.RunScheduledSolution()) solutions++;
            return solutions;
        }
    }
}
