/*
 * Carries a scalar together with its gradient and Hessian with respect to a fixed number of
 * inputs, so second derivatives come out of ordinary arithmetic. Inputs are seeded by Variable or
 * Variables, each with a unit gradient. The operators and the Abs, Sqrt and Pow methods then apply
 * the sum, product, quotient and chain rules to all three parts. Operands in one expression must
 * share a gradient length: the binary operators on two instances throw when the lengths differ,
 * while the scalar forms only shift or scale the parts.
 */
using MathNet.Numerics.LinearAlgebra.Double;
using MathNet.Numerics.LinearAlgebra;
using System;

namespace Dragonfly3D.AD
{
    public class PhantomDiff
    {
        public double Value { get; private set; }
        public Vector<double> Gradient { get; private set; }
        public Matrix<double> Hessian { get; private set; }

        /// <summary>
        /// Gives zero-length derivatives, so it can only be combined with other size-zero
        /// instances.
        /// </summary>
        public PhantomDiff()
        {
            Value = 0;
            Gradient = Vector<double>.Build.Dense(0);
            Hessian = Matrix<double>.Build.Dense(0, 0);
        }
        public PhantomDiff(int size)
        {
            Value = 0;
            Gradient = Vector<double>.Build.Dense(size);
            Hessian = Matrix<double>.Build.Dense(size, size);
        }
        public PhantomDiff(double value, int size)
        {
            Value = value;
            Gradient = Vector<double>.Build.Dense(size);
            Hessian = Matrix<double>.Build.Dense(size, size);
        }
        public PhantomDiff(double value, Vector<double> gradient)
        {
            Value = value;
            Gradient = gradient;
            Hessian = Matrix<double>.Build.Dense(gradient.Count, gradient.Count);
        }
        public PhantomDiff(double value, Vector<double> gradient, Matrix<double> hessian)
        {
            Value = value;
            Gradient = gradient;
            Hessian = hessian;
        }
        /// <summary>
        /// Seeds input number index: the gradient is the unit vector at index and the Hessian stays
        /// zero, e.g. Variable(3, 2, 1) gives gradient (0, 1).
        /// </summary>
        public static PhantomDiff Variable(double value, int size, int index)
        {
            var diff = new PhantomDiff(value, size);
            diff.Gradient[index] = 1;
            return diff;
        }
        public static PhantomDiff[] Variables(params (double value, int size, int index)[] variables)
        {
            PhantomDiff[] v = new PhantomDiff[variables.Length];
            for (int i = 0; i < variables.Length; i++)
            {
                v[i] = Variable(variables[i].value, variables[i].size, variables[i].index);
            }
            return v;
        }
        /// <summary>
        /// Makes one input per value, all with length n = values.Length, so values {1, 2} give
        /// gradients (1, 0) and (0, 1).
        /// </summary>
        public static PhantomDiff[] Variables(double[] values)
        {
            var n = values.Length;
            PhantomDiff[] v = new PhantomDiff[n];
            for (int i = 0; i < n; i++)
            {
                v[i] = Variable(values[i], n, i);
            }
            return v;
        }
        public static PhantomDiff operator -(PhantomDiff a)
        {
            return new PhantomDiff(-a.Value, -a.Gradient, -a.Hessian);
        }

        public static PhantomDiff operator +(PhantomDiff a, PhantomDiff b)
        {
            if (a.Gradient.Count != b.Gradient.Count)
                throw new ArgumentException("Dimensions do not match");

            return new PhantomDiff(a.Value + b.Value, a.Gradient + b.Gradient, a.Hessian + b.Hessian);
        }

        public static PhantomDiff operator +(PhantomDiff a, double b)
        {
            // A constant has no derivatives, so only Value shifts; the result reuses a's Gradient
            // and Hessian objects rather than new ones.
            return new PhantomDiff(a.Value + b, a.Gradient, a.Hessian);
        }
        public static PhantomDiff operator -(PhantomDiff a, PhantomDiff b)
        {
            if (a.Gradient.Count != b.Gradient.Count)
                throw new ArgumentException("Dimensions do not match");

            return new PhantomDiff(a.Value - b.Value, a.Gradient - b.Gradient, a.Hessian - b.Hessian);
        }

        public static PhantomDiff operator -(PhantomDiff a, double b)
        {
            return new PhantomDiff(a.Value - b, a.Gradient, a.Hessian);
        }

        public static PhantomDiff operator *(PhantomDiff a, PhantomDiff b)
        {
            if (a.Gradient.Count != b.Gradient.Count)
                throw new ArgumentException("Dimensions do not match");

            var value = a.Value * b.Value;
            var gradient = a.Value * b.Gradient + b.Value * a.Gradient;
            // Product rule to second order: a·H_b + b·H_a + g_a g_bᵀ + g_b g_aᵀ. For x =
            // Variable(3, 1, 0), x * x gives value 9, gradient 3·1 + 3·1 = 6, and Hessian 0 + 0 +
            // 1 + 1 = 2.
            var hessian = a.Value * b.Hessian + b.Value * a.Hessian + a.Gradient.ToColumnMatrix() * b.Gradient.ToRowMatrix() + b.Gradient.ToColumnMatrix() * a.Gradient.ToRowMatrix();
            return new PhantomDiff(value, gradient, hessian);
        }
        public static PhantomDiff operator *(PhantomDiff a, double b)
        {
            return new PhantomDiff(a.Value * b, a.Gradient * b, a.Hessian * b);
        }
        public static PhantomDiff operator /(PhantomDiff a, PhantomDiff b)
        {
            if (a.Gradient.Count != b.Gradient.Count)
                throw new ArgumentException("Dimensions do not match");

            var value = a.Value / b.Value;
            // Equals g_a/b − a·g_b/b²; a zero b.Value gives infinities or NaN rather than an
            // exception.
            var gradient = (a.Gradient - a.Value * b.Gradient / b.Value) / b.Value;
            // Second derivative of a/b, all over b³: 2a·g_b g_bᵀ + b²·H_a − b·(g_a g_bᵀ + g_b g_aᵀ
            // + a·H_b).
            var hessian = (2 * a.Value * b.Gradient.ToColumnMatrix() * b.Gradient.ToRowMatrix() + b.Value * b.Value * a.Hessian - b.Value * (a.Gradient.ToColumnMatrix() * b.Gradient.ToRowMatrix() + b.Gradient.ToColumnMatrix() * a.Gradient.ToRowMatrix() + a.Value * b.Hessian)) / (b.Value * b.Value * b.Value);
            return new PhantomDiff(value, gradient, hessian);
        }
        public static PhantomDiff operator /(PhantomDiff a, double b)
        {
            return new PhantomDiff(a.Value / b, a.Gradient / b, a.Hessian / b);
        }

        public PhantomDiff Abs()
        {
            // Flips all three parts when Value is negative; at zero it returns this instance
            // unchanged.
            return Value < 0 ? -this : this;
        }
        public PhantomDiff Sqrt()
        {
            var sqrt = Math.Sqrt(Value);
            var gradient = Gradient / (2 * sqrt);
            // Equals H/(2√f) − g gᵀ/(4 f^1.5); at Value 0 both divisions produce non-finite
            // entries.
            var hessian = (2 * Hessian - Gradient.ToColumnMatrix() * Gradient.ToRowMatrix() / Value) / (4 * sqrt);
            return new PhantomDiff(sqrt, gradient, hessian);
        }
        public PhantomDiff Pow(double b)
        {
            var result = Math.Pow(Value, b);
            var gradient = b * Math.Pow(Value, b - 1) * Gradient;
            // Expands to b·f^(b−1)·H + b(b−1)·f^(b−2)·g gᵀ; e.g. f = x at 2 with b = 3 gives
            // Hessian 3·2·2 = 12.
            var hessian = b * (b * Gradient.ToColumnMatrix() * Gradient.ToRowMatrix() + Value * Hessian - Gradient.ToColumnMatrix() * Gradient.ToRowMatrix()) * Math.Pow(Value, b - 2);
            return new PhantomDiff(result, gradient, hessian);
        }
        public override string ToString()
        {
            return $"PhantomDiff<{Value}>";
        }

    }
}
