using Dragonfly3D.General;
using Rhino.Geometry;

namespace Dragonfly3D.BoundaryConditions
{
    /// <summary>
    /// Class to apply a load on a node.
    /// </summary>
    public class Load : IBoundaryCondition
    {
        public Node PointLoad { get; set; }

        /// <summary>
        /// A constructor for a Load on a node.
        /// </summary>
        /// <param name="n"></param>
        public Load(Node n)
        {
            PointLoad = n;
        }

        /// <summary>
        /// A constructor for a Load on a node.
        /// </summary>
        /// <param name="p"></param>
        /// <param name="fx"></param>
        /// <param name="fy"></param>
        /// <param name="fz"></param>
        public Load(Point3d p, double fx, double fy, double fz)
        {
            // Creates a new node carrying the load components; it is not linked to any existing
            // node.
            PointLoad = new Node(p)
            {
                Fx = fx,
                Fy = fy,
                Fz = fz,
            };
        }
    }
}
