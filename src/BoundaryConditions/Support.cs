using Dragonfly3D.General;
using Rhino.Geometry;

namespace Dragonfly3D.BoundaryConditions
{
    /// <summary>
    /// Class to create a support in x, y and/or z-direction.
    /// </summary>
    public class Support : IBoundaryCondition
    {
        public Node SupportNode { get; set; }

        /// <summary>
        /// A constructor for a Support object.
        /// </summary>
        /// <param name="p"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        public Support(Point3d p, bool x, bool y, bool z )
        {
            // Each true flag fixes that coordinate of a new node at p.
            SupportNode = new Node(p)
            {
                FixTx = x,
                FixTy = y,
                FixTz = z
            };
        }
    }
}
