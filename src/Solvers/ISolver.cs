/*
 * Contract for a solver that acts on a GeometryStrux through one Solve call.
 */
using Dragonfly3D.General;

namespace Dragonfly3D.Solvers
{
    public interface ISolver
    {
        void Solve(GeometryStrux system);
    }
}
