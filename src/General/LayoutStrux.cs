/*
 * Turns a set of layout elements into a bar layout that can be drawn and inspected. AddElements
 * resets every collection and merges nodes sharing a position, and bars sharing both end positions
 * in either order. It then points bars at the shared nodes, names nodes, coordinate variables and
 * bars by list position, and records which bars meet each node. ApplyBCs then sums point loads
 * into nodes and sets support fixities, both looked up by position in NodeDict. No global variable
 * list is built, and the elements themselves keep their own node and bar objects.
 */
using System.Collections.Generic;
using System.Linq;
using Dragonfly3D.BoundaryConditions;
using Rhino.Geometry;

namespace Dragonfly3D.General
{
    public class LayoutStrux : Strux
    {
        //props
        public List<Node>                        Nodes          { get; set; }
        public List<Bar>                         Bars           { get; set; }
        public List<Elements.LayoutElement>      Elements       { get; set; }
        public HashSet<IBoundaryCondition>       BCs            { get; set; }
        /// <summary>
        /// Keyed by each node's position at set-up with exact Point3d equality, so load and support
        /// points must match a node exactly.
        /// </summary>
        public Dictionary<Point3d, Node>         NodeDict       { get; set; }
        public Dictionary<(Point3d, Point3d), Bar>BarDict       { get; set; }
        public List<Node>                        Supports       { get; set; }
        public List<Node>                        Loads          { get; set; }
               
        public LayoutStrux()
        {
            Initialize();
        }
        /// <summary>
        /// Each call starts from empty collections, so elements from an earlier call are dropped
        /// rather than merged.
        /// </summary>
        public void AddElements( IList<Elements.LayoutElement> elements)
        {
            Initialize();
            Elements.AddRange(elements);
            SetUpModel();
        }
        private void Initialize()
        {
            Nodes               = new();
            Bars                = new();
            Elements            = new();
            BCs                 = new();
            NodeDict            = new();
            BarDict             = new();
            Supports            = new();
            Loads               = new();
        }
        /// <summary>
        /// ExtractNodesAndBars must run first, because the later steps read the Nodes, Bars and
        /// NodeDict it fills.
        /// </summary>
        private void SetUpModel()
        {           
            ExtractNodesAndBars(); 
            AssignUniqueNodesToBars();
            AssignNames();
            FindConnectedBars();
        }
        /// <summary>
        /// Returns one vector per bar touching the node, then the summed load as the last item, so
        /// the items add up to the net force at the node.
        /// </summary>
        public override List<Vector3d> GetResidualAtNode(Node n)
        {
            List<Bar> connected = new();
            Vector3d loadVector = new();
            foreach (var bar in Bars)
                if (bar.From.ToPoint == n.ToPoint || bar.To.ToPoint == n.ToPoint) connected.Add(bar);
            foreach (var load in Loads)
                if (n.ToPoint == load.ToPoint) loadVector += new Vector3d(load.Fx, load.Fy, load.Fz);
            List<Vector3d> vectors = new();
            foreach (var bar in connected)
            {
                Vector3d endVec = new Vector3d();
                if (bar.From.ToPoint == n.ToPoint) endVec = bar.To.ToPoint - bar.From.ToPoint;
                if (bar.To.ToPoint   == n.ToPoint) endVec = bar.From.ToPoint - bar.To.ToPoint;
                endVec.Unitize();
                // The vector points from the node toward the bar's far end with length Nx.
                // Example: node at the origin, bar to (0,3,0), Nx = -2 gives (0,-2,0).
                Vector3d forceVec = endVec*bar.Nx.Value;
                vectors.Add(forceVec);
            }
            vectors.Add(loadVector);
            return vectors;
        }
        public void ApplyBCs(HashSet<IBoundaryCondition> bcs)
        {
            // Loads are added to the node's force, once per call: an earlier call's loads are taken
            // off and its lists cleared first.
            BCs = bcs;
            // Zeroing each earlier loaded node's force first keeps repeated calls from adding the
            // same loads twice.
            foreach (var n in Loads) n.F = new double[3];
            Loads.Clear(); Supports.Clear();
            // Example: loads of Fx = 4 and Fx = 1 at one point leave that node with Fx = 5. Points
            // with no matching node are skipped.
            foreach (var bc in BCs)
            {
                if(bc is Load point)
                {
                    if (NodeDict.TryGetValue(point.PointLoad.ToPoint, out var load))
                    {
                        load.Fx += point.PointLoad.Fx;
                        load.Fy += point.PointLoad.Fy;
                        load.Fz += point.PointLoad.Fz;
                        if (!Loads.Contains(load)) Loads.Add(load);
                    }
                }
        
                if (bc is Support support)
                {
                    if (NodeDict.TryGetValue(support.SupportNode.ToPoint, out var nd))
                    {
                        // A later support at the same point overwrites the earlier flags rather
                        // than combining with them.
                        nd.FixTx = support.SupportNode.FixTx;
                        nd.FixTy = support.SupportNode.FixTy;
                        nd.FixTz = support.SupportNode.FixTz;
                        if (!Supports.Contains(nd)) Supports.Add(nd);
                    }
                }
            }
        }
        public List<Line>  GetBarsAsLines()     => Bars.Select(b => new Line(b.From.ToPoint, b.To.ToPoint)).ToList();
        public List<Point3d> GetNodesAsPoints() => Nodes.Select(n => n.ToPoint).ToList();
        /// <summary>
        /// Bars with Area at or below 1e-9 are left out. GetBarForcesWithoutNullForces applies the
        /// same test in the same order, so the two lists stay paired item by item.
        /// </summary>
        public List<Line>  GetBarsAsLinesWithoutNullBars()            
        {
            List<Line>  lines = new();
            foreach(var e in Bars) { if(e.Area > 1e-9) { lines.Add(e.ToLine); } }
            return  lines;
        }    
        public List<Point3d> GetLoadPts()       => Loads.Select(load => load.ToPoint).ToList();
        public List<Point3d> GetSupportPts()    => Supports.Select(support => support.ToPoint).ToList();
        public List<double> GetBarForces()      => Bars.Select(b => b.Nx.Value).ToList();
        public List<double> GetBarForcesWithoutNullForces()      
        {
            List<double> forces = new();
            foreach (var e in Bars) { if (e.Area > 1e-9) {forces.Add(e.Nx.Value); }} 
            return forces;
        }

        #region VarSetUp
        /// <summary>
        /// The first node at a position and the first bar between two positions, in its given
        /// direction, are kept; later duplicates are dropped.
        /// </summary>
        private void ExtractNodesAndBars() // Get unique lines
        {
            NodeDict.Clear(); BarDict.Clear(); // in case solver is clicked multiple times
            foreach (var e in Elements) // foreach element in nodes -> assign its nodes and bars into the nodes dict
            {
                foreach (var n in e.Nodes)
                {
                    if (!NodeDict.ContainsKey(n.ToPoint)) // If node key unique
                    { NodeDict[n.ToPoint] = n; Nodes.Add(n); } // add key:values pair and element to list
                }
                foreach (var b in e.Bars)
                {
                    var key  = (b.From.ToPoint, b.To.ToPoint);
                    var keyR = (b.To.ToPoint, b.From.ToPoint);
                    if (!BarDict.ContainsKey(key) && !BarDict.ContainsKey(keyR)) // If bar key unique
                        BarDict[key] = b; // add key:value pair to dictionary only
                }
            }
            Bars = BarDict.Values.ToList(); // Create bar list from bar dictionary values
        }
        /// <summary>
        /// After this, bars that share an end point hold the same Node object.
        /// </summary>
        private void AssignUniqueNodesToBars() // for selected nodes and lines
        {
            foreach (Bar b in Bars)
            {
                if(NodeDict.TryGetValue(b.From.ToPoint, out var n1)) b.From = n1;
                if (NodeDict.TryGetValue(b.To.ToPoint, out var n2)) b.To = n2;
            }
        }
        /// <summary>
        /// Indices and names follow list positions, so the first bar is b_0 with force nx_0.
        /// </summary>
        private void AssignNames()
        {
            // Assign Names to Geometry Elements
            for (int i = 0; i < Nodes.Count; i++)
            {
                Nodes[i].Name              = "n_" + i.ToString();
                Nodes[i].Index             = i;
                Nodes[i].Variables[0].Name = "v_" + i.ToString() + "_X";
                Nodes[i].Variables[1].Name = "v_" + i.ToString() + "_Y";
                Nodes[i].Variables[2].Name = "v_" + i.ToString() + "_Z";
            }
            for (int i = 0; i < Bars.Count; i++)
            {
                Bars[i].Name       = "b_" + i.ToString();
                Bars[i].Index      = i;
                Bars[i].Nx.Name = "nx_" + i.ToString();
            }
        }
        /// <summary>
        /// Marks each bar meeting a node with -1 when the node is its From end and +1 when it is
        /// its To end, matching by position.
        /// </summary>
        private void FindConnectedBars()
        {
            foreach (var nd in Nodes)
            {
                // Entries from an earlier AddElements with the same elements are dropped first.
                nd.ConnectedBars.Clear();
                foreach (var br in Bars)
                {
                    if (nd.ToPoint == br.From.ToPoint)
                    {
                        nd.ConnectedBars.Add(br, -1);
                    }
                    else if (nd.ToPoint == br.To.ToPoint)
                    {
                        nd.ConnectedBars.Add(br, 1);
                    }
                    else continue;
                }
            }
        }
        #endregion VarSetUp
        
    }
}
