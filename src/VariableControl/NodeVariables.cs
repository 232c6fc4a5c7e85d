using Dragonfly3D.General;
using Rhino.Geometry;

namespace Dragonfly3D.VariableControl
{
    /// <summary>
    /// Class to create variables of nodes.
    /// </summary>
    public class NodeVariables : IVariableControl
    {
        public Node VarNode { get; set;}

        /// <summary>
        /// A constructor for a NodeVariable object.
        /// </summary>
        /// <param name="n"></param>
        public NodeVariables(Node n)
        {
            VarNode = n;
        }

        /// <summary>
        /// A constructor for a NodeVariable object.
        /// </summary>
        /// <param name="p"></param>
        /// <param name="fixTx"></param>
        /// <param name="fixTy"></param>
        /// <param name="fixTz"></param>
        public NodeVariables(Point3d p, bool fixTx, bool fixTy, bool fixTz)
        {
            // Fix flags mark which coordinates stay fixed during geometry solving.
            VarNode = new Node(p)
            {
                FixTx = fixTx,
                FixTy = fixTy,
                FixTz = fixTz,
            };
        }
    }
}
