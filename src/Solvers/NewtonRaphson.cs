using Dragonfly3D.Elements;
using Dragonfly3D.General;
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Dragonfly3D.Solvers
{
    /// <summary>
    /// Solver to find iteratively a numerical solution for non-linear system of equations ∇J = 0,
    /// such as a GeometryStrux.
    /// </summary>
    public class NewtonRaphson : ISolver
    {
        public double Tolerance { get; set; }
        public double Damping { get; set; }
        public bool DynamicDamping { get; set; }
        public bool ComputeParallel { get; set; }

        /// <summary>
        /// A constructor to construct a NewtonRaphson solver.
        /// </summary>
        /// <param name="options"></param>
        public NewtonRaphson(GeometryStruxOptions options)
        {
            Tolerance = options.Tolerance;
            Damping = options.Damping;
            DynamicDamping = options.DynamicDamping;
            ComputeParallel = options.ComputeParallel;
        }

        /// <summary>
        /// A method to solve the system using a NewtonRaphson solver.
        /// </summary>
        /// <param name="system"></param>
        /// <exception cref="Exception"></exception>
        public void Solve(GeometryStrux system)
        {
            // One damped Newton step per call: assembles gradient and Hessian, solves H·dx = −g,
            // and writes the new values back.
            var x = Vector<double>.Build.Dense(system.Variables.Count);
            var jac = Vector<double>.Build.Dense(system.Variables.Count);
            var hess = Matrix<double>.Build.Dense(system.Variables.Count, system.Variables.Count);

            if (ComputeParallel)
            {
                // Element computation runs in parallel, but assembly stays sequential because
                // elements write into shared global entries.
                Parallel.ForEach(system.Elements, element =>
                {
                    element.Compute();
                });
                foreach (var element in system.Elements)
                {
                    AssignLocalToGlobal(element, jac, hess);
                }
            }
            else
            {
                foreach (var element in system.Elements)
                {
                    element.Compute();
                    AssignLocalToGlobal(element, jac, hess);
                }
            }

            for (int k = 0; k < system.Variables.Count; k++)
            {
                x[k] = system.Variables[k].Value;
            }

            // Damping is chosen from the previous step's gradient, so it lags one iteration.
            if (DynamicDamping)
                ComputeAdaptiveDamping(system);
            // Adding to the diagonal blends Newton towards gradient descent and helps when the
            // Hessian is singular or indefinite.
            ApplyDamping(hess, Damping);

            // Inactive variables get zero rows and columns; without damping the solve fails on a
            // singular matrix.
            var dx = hess.Solve(-jac);
            x += dx;

            for (int k = 0; k < system.Variables.Count; k++)
            {
                system.Variables[k].Value = x[k];
            }

            // Records the state before the step was applied, not at the updated position.
            system.SystemData.F_global = system.Elements.Sum(e => e.F_element);
            system.SystemData.G_global = jac;
            system.SystemData.H_global = hess;
            system.SystemData.Iterations += 1;
        }

        /// <summary>
        /// A method to apply a damping to the Hessian of the system.
        /// </summary>
        /// <param name="hess"></param>
        /// <param name="damping"></param>
        private void ApplyDamping(Matrix<double> hess, double damping)
        {
            if (damping > 0)
            {
                for (int i = 0; i < hess.RowCount; i++)
                {
                    // Adds the Damping property, not the parameter; the two are equal in every
                    // call shown.
                    hess[i, i] += Damping;
                }
            }
        }

        /// <summary>
        /// A method to compute the dynamic/adaptive damping of the system.
        /// </summary>
        /// <param name="system"></param>
        /// <param name="alpha"></param>
        /// <param name="minMu"></param>
        private void ComputeAdaptiveDamping(GeometryStrux system, double alpha = 1.0, double minMu = 1e-8)
        {
            // The first step, with no stored gradient, uses a large damping of 100 for a cautious
            // start.
            if (system.SystemData.G_global == null)
                Damping = 100;
            else
                Damping = Math.Max(alpha * system.SystemData.G_global.L2Norm(), minMu);
        }

        /// <summary>
        /// A method to assign local elements to the global ones. This means assigning the global
        /// Jacobian and the global Hessian the local resultant vector and matrix, respectively.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="jac"></param>
        /// <param name="hess"></param>
        private static void AssignLocalToGlobal(GeometryElement element, Vector<double> jac, Matrix<double> hess)
        {
            // Scatters local entries by Id_global, skipping inactive variables so they stay fixed.
            for (int vIndex = 0; vIndex < element.Variables.Count; vIndex++)
            {
                if (element.Variables[vIndex].IsActive)
                {
                    jac[element.Variables[vIndex].Id_global] += element.G_element[vIndex];
                    for (int i = 0; i < element.Variables.Count; i++)
                    {
                        if (element.Variables[i].IsActive)
                        {
                            hess[element.Variables[vIndex].Id_global, element.Variables[i].Id_global] += element.H_element[vIndex, i];
                        }
                    }
                }
            }
        }
    }
}
