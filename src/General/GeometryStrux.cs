/*
 * Turns a set of geometry elements into a bar model ready for a solver. AddElements resets every
 * collection and merges nodes that share a position, and bars that share both end positions in
 * either order. It then points bars and elements at those shared objects, numbers the active
 * coordinate and bar-force variables in one list, names everything and records which bars meet at
 * each node. ApplyBCs and ApplyVariableControl later change loads, fixities and active flags
 * through position look-ups. GeometryStruxData holds the solver's global vector, matrix and
 * iteration count.
 */
using System.Collections.Generic;
using System.Linq;
using Dragonfly3D.BoundaryConditions;
using Dragonfly3D.VariableControl;
using MathNet.Numerics.LinearAlgebra;
using Rhino.Geometry;

namespace Dragonfly3D.General
{
    public class GeometryStrux : Strux
    {
        // Props
        public List<Variable        > Variables                      { get; set; }
        public List<Node            > Nodes                          { get; set; }
        public List<Bar             > Bars                           { get; set; }
        public List<Elements.GeometryElement> Elements                     { get; set; }
        public GeometryStruxData     SystemData                       { get; set; }   
        private HashSet<IBoundaryCondition> BCs                       { get; set; }
        private HashSet<IVariableControl> VariableControl             { get; set; }            
        /// <summary>
        /// Keyed by each node's position when the model was set up, with exact Point3d equality, so
        /// a load, support or control point must match a node exactly to be found.
        /// </summary>
        public Dictionary<Point3d, Node > NodeDict                   { get; set; }
        /// <summary>
        /// Each bar is stored once, under the (From, To) order it was first seen in, so every
        /// look-up tries both orders.
        /// </summary>
        public Dictionary<(Point3d, Point3d), Bar> BarDict           { get; set; }
        public List<Node> Supports                                   { get; set; }
        /// <summary>
        /// Nodes that received a load in the latest ApplyBCs call, each listed once.
        /// </summary>
        public List<Node> Loads                                      { get; set; }
                
        public GeometryStrux() 
        { 
            Initialize();
        }
        /// <summary>
        /// Each call starts from empty collections, so elements from an earlier call are dropped
        /// rather than merged.
        /// </summary>
        public void AddElements(IList<Elements.GeometryElement> elements)
        {
            Initialize();
            Elements.AddRange(elements); SetUpModel(); 
        }

        private void Initialize()
        {
            Variables           = new();
            Nodes               = new();
            Bars                = new();
            Elements            = new();
            SystemData          = new GeometryStruxData();
            BCs                 = new();
            VariableControl     = new HashSet<IVariableControl>();
            NodeDict            = new();
            BarDict             = new();
            Supports            = new();
            Loads               = new(); 
        }
        /// <summary>
        /// ExtractNodesAndBars must run first, because every later step reads the Nodes, Bars and
        /// dictionaries it fills.
        /// </summary>
        private void SetUpModel()
        {           
            ExtractNodesAndBars(); 
            AssignUniqueNodesToBars();
            SetUpVariables();
            AssignNames();
            ReassignVariablesToElements();
            FindConnectedBars();
        }
        public void ApplyBCs(HashSet<IBoundaryCondition> bcs)
        {
            // Loads are summed into the node, once per call: an earlier call's loads are taken off
            // and its lists cleared first.
            BCs = bcs;
            // Giving each earlier loaded node a fresh zero force array removes the previous call's
            // sums, so repeated calls do not pile loads onto the same node.
            foreach (var n in Loads) n.F = new double[3];
            Loads.Clear(); Supports.Clear();
            // Example: two loads of Fz = -5 at one point leave that node with Fz = -10, listed
            // once in Loads. Loads and supports at points not in NodeDict are skipped.
            foreach (var bc in BCs)
            {
                if (bc is Load point)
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
                        // A later support at the same point overwrites the flags of an earlier one
                        // rather than combining with them.
                        nd.FixTx = support.SupportNode.FixTx;
                        nd.FixTy = support.SupportNode.FixTy;
                        nd.FixTz = support.SupportNode.FixTz;
                        if (!Supports.Contains(nd)) Supports.Add(nd);
                    }
                }
            }
        }
        /// <summary>
        /// A fixed axis makes that node coordinate inactive and a free axis makes it active. For a
        /// bar, the force value and its active flag are copied over. Entries whose point or bar is
        /// not found are ignored.
        /// </summary>
        public void ApplyVariableControl(HashSet<IVariableControl> varcontrol)
        {
            VariableControl = varcontrol;

            foreach (var vc in VariableControl)
            {
                if (vc is NodeVariables varnode)
                {
                    if (NodeDict.TryGetValue(varnode.VarNode.ToPoint, out var node))
                    {
                        node.FixTx = varnode.VarNode.FixTx;
                        node.FixTy = varnode.VarNode.FixTy;
                        node.FixTz = varnode.VarNode.FixTz;

                        node.Variables[0].IsActive = !varnode.VarNode.FixTx;
                        node.Variables[1].IsActive = !varnode.VarNode.FixTy;
                        node.Variables[2].IsActive = !varnode.VarNode.FixTz;

                    }

                }
                else if (vc is BarVariables varbar)
                {
                    (Point3d, Point3d) Key = new (varbar.VarBar.From.ToPoint,varbar.VarBar.To.ToPoint);
                    (Point3d, Point3d) KeyR = new (varbar.VarBar.To.ToPoint,varbar.VarBar.From.ToPoint);
                    // The bar is found whichever way round the control gives its end points.
                    if (BarDict.TryGetValue(Key, out var bar) || BarDict.TryGetValue(KeyR, out bar))
                    {
                        bar.Nx.Value    = varbar.VarBar.Nx.Value;
                        bar.Nx.IsActive = varbar.VarBar.Nx.IsActive;
                    }
                }
            }
        }
        public void Solve(Solvers.ISolver solver)
        {
            solver.Solve(this);
        }       
        /// <summary>
        /// NodeDict, BarDict, Supports and Loads are left as they are; AddElements resets them.
        /// </summary>
        public void ClearModel()
        {
            Elements.Clear();Nodes.Clear();Bars.Clear();
            Variables.Clear();BCs.Clear();VariableControl.Clear();
            SystemData = new GeometryStruxData();
        }

        // Drawer Methods    
        public override List<Vector3d> GetResidualAtNode(Node n)
        {
            // Returns one vector per bar touching the node, then the summed load as the last item,
            // so the items add up to the net force at the node. Bars and loads are matched by
            // current position.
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
                // Each bar vector points from the node toward the bar's far end, with length Nx,
                // so a positive Nx pulls the node toward that end.
                if (bar.From.ToPoint == n.ToPoint) endVec = bar.To.ToPoint - bar.From.ToPoint;
                if (bar.To.ToPoint   == n.ToPoint) endVec = bar.From.ToPoint - bar.To.ToPoint;
                endVec.Unitize();
                // Example: node at the origin, bar to (2,0,0), Nx = 5 gives (5,0,0).
                Vector3d forceVec = endVec*bar.Nx.Value;
                vectors.Add(forceVec);
            }
            vectors.Add(loadVector);
            return vectors;
        }

        /// <summary>
        /// These lists follow the order of Bars, Nodes, Loads and Supports, so GetBarForces lines
        /// up item by item with GetBarsAsLines.
        /// </summary>
        public List<Line> GetBarsAsLines()    => Bars.Select(b => new Line(b.From.ToPoint, b.To.ToPoint)).ToList();
        public List<Point3d> GetNodesAsPoints() => Nodes.Select(n => n.ToPoint).ToList();
        public List<Point3d> GetLoadPts()       => Loads.Select(load => load.ToPoint).ToList();
        public List<Point3d> GetSupportPts()    => Supports.Select(support => support.ToPoint).ToList();
        public List<double> GetBarForces()      => Bars.Select(b => b.Nx.Value).ToList();
         

        #region VarSetUp

        /// <summary>
        /// The first node seen at a position becomes the shared one, and later nodes there are
        /// dropped. Likewise, the first bar between two positions is kept in the direction it was
        /// given: bars A-B then B-A keep only A-B.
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
        /// Points each kept bar's ends at the shared nodes, so changing a node's coordinate
        /// variables moves every bar that uses it.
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
        /// Variables.Contains compares references, since Variable does not override Equals.
        /// Example: two nodes with all axes active and one active bar give ids 0-2 and 3-5 to the
        /// nodes and 6 to the bar force. Inactive variables keep their old Id_global.
        /// </summary>
        private void SetUpVariables()
        {
            // Assign Global Variables
            foreach (var n in Nodes)
            {
                if (n.Variables[0].IsActive && !Variables.Contains(n.Variables[0])) Variables.Add(n.Variables[0]);
                if (n.Variables[1].IsActive && !Variables.Contains(n.Variables[1])) Variables.Add(n.Variables[1]);
                if (n.Variables[2].IsActive && !Variables.Contains(n.Variables[2])) Variables.Add(n.Variables[2]);
            }
            foreach (Bar b in Bars) if (b.Nx.IsActive && !Variables.Contains(b.Nx)) Variables.Add(b.Nx);
            // assign ID, similar to position on global vector
            for (int i = 0; i < Variables.Count; i++)Variables[i].Id_global = i;
        }
        /// <summary>
        /// Indices and names follow list positions, so the third node's coordinates become v_2_X,
        /// v_2_Y and v_2_Z.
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
        /// Swaps each element's own nodes and bars for the shared objects, found by position and,
        /// for bars, in either order, before ReassignVariables runs on the element.
        /// </summary>
        private void ReassignVariablesToElements()
        {
            // foreach element, get nodes and bars -> assign unique objects
            foreach (var e in Elements)
            {
                for (int i = 0; i < e.Nodes.Count; i++)
                {
                    if (NodeDict.TryGetValue(e.Nodes[i].ToPoint, out var n))
                    { e.Nodes[i] = n; }
                }
                for (int i = 0; i < e.Bars.Count; i++)
                {
                    // A bar stored the other way round is found by its reversed key.
                    var key = (e.Bars[i].From.ToPoint, e.Bars[i].To.ToPoint);
                    if (BarDict.TryGetValue(key, out var b) || BarDict.TryGetValue((key.Item2, key.Item1), out b))
                    {
                        e.Bars[i] = b;
                    }
                }
                
                e.ReassignVariables();
            }
        }
        /// <summary>
        /// Marks each bar meeting a node with -1 when the node is its From end and +1 when it is
        /// its To end, matching by position. A bar whose two ends sit at one point is marked -1
        /// only.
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
    
    /// <summary>
    /// The public constructor leaves G_global and H_global null and Iterations 0. Create sizes them
    /// to the variable count, zero-filled: 7 variables give a 7-vector and a 7×7 matrix. F_global
    /// starts at 1 either way.
    /// </summary>
    public class GeometryStruxData
    {
        public Vector<double>   G_global         {get; set;}           
        public Matrix<double>   H_global         {get; set;}                  
        public int Iterations                    {get; set;} 
        public double F_global                   {get; set;} = 1;
        
        public GeometryStruxData(){}
        private GeometryStruxData(List<Variable> vars)
        {
            G_global   = Vector<double>.Build.Dense(vars.Count);
            H_global   = Matrix<double>.Build.Dense(vars.Count, vars.Count);
            Iterations = 0;
        }    
        public static GeometryStruxData Create(List<Variable> vars) => new (vars);
    }

    public struct GeometryStruxOptions
    {
        public double Tolerance      { get; set; }
        public double Damping        { get; set; }
        public int    Iterations     { get; set; }
        public bool   DynamicDamping { get; set; }
        public bool   ComputeParallel { get; set; }
        
        /// <summary>
        /// Writing new GeometryStruxOptions() with no arguments does not call this constructor, as
        /// it is a struct. It gives zero and false fields, not these defaults.
        /// </summary>
        public GeometryStruxOptions(double damping = 100, double tolerance = 0.000001, int iterations = 10, bool dynDmp = true, bool comp_par = true)
        {
            Tolerance      = tolerance;
            Damping        = damping;       
            Iterations     = iterations;     
            DynamicDamping = dynDmp;
            ComputeParallel = comp_par;                 
        }
     
    }
}
