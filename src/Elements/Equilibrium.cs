/*
 * Abstract base for equilibrium elements, adding a Node0 property to GeometryElement.
 */
using Dragonfly3D.General;
using Dragonfly3D.Elements;
using MathNet.Numerics.LinearAlgebra;

namespace Dragonfly3D.Elements
{
    public abstract class Equilibrium: GeometryElement
    {
        public Node Node0 { get; set; }
        protected Equilibrium()
        {

        }
    }
}
