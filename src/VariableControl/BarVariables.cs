using Dragonfly3D.General;

namespace Dragonfly3D.VariableControl
{
    /// <summary>
    /// Class to create variables of bars.
    /// </summary>
    public class BarVariables : IVariableControl
    {
        public Bar VarBar { get; set; }

        /// <summary>
        /// A constructor for a BarVariable object.
        /// </summary>
        /// <param name="b"></param>
        public BarVariables(Bar b)
        {
            VarBar = b;
        }

        /// <summary>
        /// A constructor for a BarVariable object.
        /// </summary>
        /// <param name="b"></param>
        /// <param name="nx"></param>
        /// <param name="isactive"></param>
        public BarVariables(Bar b, double nx, bool isactive)
        {
            // Sets the force and whether the solver may change it.
            VarBar = b;
            VarBar.SetNx(nx);
            VarBar.Nx.IsActive = isactive;
        }
    }
}
