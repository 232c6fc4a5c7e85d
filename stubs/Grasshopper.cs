// Stand-in for the Rhino/Grasshopper host: the part of Grasshopper that Dragonfly3D calls, plus what
// a start needs to drive its components as the canvas does. Grasshopper cannot run here; this keeps
// only the host behaviour that the plug-in's jobs rely on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.Display;

namespace Grasshopper
{
    public static class Instances
    {
        public static Kernel.GH_ComponentServer ComponentServer { get; } = new();
    }
}

namespace Grasshopper.Kernel
{
    /// <summary>
    /// Keeps the category icons and symbols that plug-ins register while loading.
    /// </summary>
    public class GH_ComponentServer
    {
        public Dictionary<string, Bitmap> CategoryIcons { get; } = new();
        public Dictionary<string, char> CategorySymbols { get; } = new();

        public void AddCategoryIcon(string category, Bitmap icon) => CategoryIcons[category] = icon;
        public void AddCategorySymbolName(string category, char symbol) => CategorySymbols[category] = symbol;
    }

    public abstract class GH_AssemblyInfo
    {
        public virtual string Name => "";
        public virtual Bitmap Icon => null;
        public virtual string Description => "";
        public virtual Guid Id => Guid.Empty;
        public virtual string AuthorName => "";
        public virtual string AuthorContact => "";
        public virtual string AssemblyVersion => "";
    }

    /// <summary>
    /// Grasshopper also defines Abort; only Proceed exists here.
    /// </summary>
    public enum GH_LoadingInstruction { Proceed }

    public abstract class GH_AssemblyPriority
    {
        public abstract GH_LoadingInstruction PriorityLoad();
    }

    /// <summary>
    /// Grasshopper also has tree access; only item and list exist here.
    /// </summary>
    public enum GH_ParamAccess { item, list }

    /// <summary>
    /// Grasshopper's GH_Exposure has more levels than these three.
    /// </summary>
    public enum GH_Exposure { primary, secondary, tertiary }

    /// <summary>
    /// One input or output of a component. An input takes the data of its sources, in order, or,
    /// with no source, the values set on it (its default, if it has one).
    /// </summary>
    public class GH_Param
    {
        public GH_Component Owner { get; }
        public GH_ParamAccess Access { get; }
        public bool Optional { get; set; }
        public List<GH_Param> Sources { get; } = new();
        public List<object> PersistentData { get; } = new();
        public List<object> VolatileData { get; } = new();

        internal GH_Param(GH_Component owner, GH_ParamAccess access)
        {
            Owner = owner;
            Access = access;
        }

        public void AddSource(GH_Param source)
        {
            Sources.Add(source);
            Owner.ExpireSolution(false);
        }

        public void SetPersistentData(params object[] values)
        {
            PersistentData.Clear();
            PersistentData.AddRange(values);
            Owner.ExpireSolution(false);
        }

        internal void CollectData()
        {
            VolatileData.Clear();
            // The sources' data is joined into one flat list here, whereas Grasshopper keeps a
            // data tree with each value under a branch path.
            VolatileData.AddRange(Sources.Count > 0 ? Sources.SelectMany(s => s.VolatileData) : PersistentData);
        }
    }

    public abstract class GH_ParamManager
    {
        private readonly GH_Component owner;
        private readonly List<GH_Param> parameters;

        internal GH_ParamManager(GH_Component owner, List<GH_Param> parameters)
        {
            this.owner = owner;
            this.parameters = parameters;
        }

        public GH_Param this[int index] => parameters[index];

        protected void Add(GH_ParamAccess access, object defaultValue = null)
        {
            var param = new GH_Param(owner, access);
            if (defaultValue != null) param.PersistentData.Add(defaultValue);
            parameters.Add(param);
        }

        /// <summary>
        /// These methods ignore name, nickname and description, return nothing and accept values of
        /// any type; Grasshopper's versions return the new parameter's index and create typed
        /// parameters.
        /// </summary>
        public void AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(access);
        public void AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(access);
        public void AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(access);
        public void AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(access);
        public void AddColourParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(access);
        public void AddPointParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(access);
        public void AddVectorParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(access);
        public void AddLineParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(access);
        public void AddCurveParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(access);
        public void AddSurfaceParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(access);
    }

    public class GH_InputParamManager : GH_ParamManager
    {
        internal GH_InputParamManager(GH_Component owner, List<GH_Param> parameters) : base(owner, parameters) { }

        public void AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access, bool @default) => Add(access, @default);
        public void AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access, int @default) => Add(access, @default);
        public void AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, double @default) => Add(access, @default);
        public void AddColourParameter(string name, string nickname, string description, GH_ParamAccess access, Color @default) => Add(access, @default);
    }

    public class GH_OutputParamManager : GH_ParamManager
    {
        internal GH_OutputParamManager(GH_Component owner, List<GH_Param> parameters) : base(owner, parameters) { }
    }

    public interface IGH_DataAccess
    {
        int Iteration { get; }
        bool GetData<T>(int index, ref T destination);
        bool GetDataList<T>(int index, List<T> list);
        bool SetData(int index, object data);
        bool SetDataList(int index, IEnumerable data);
    }

    /// <summary>
    /// Hands one iteration's values to SolveInstance: item inputs give their value at the
    /// iteration, repeating their last one; values are cast to the type asked for.
    /// </summary>
    internal class GH_DataAccess : IGH_DataAccess
    {
        private readonly GH_ComponentParamServer parameters;

        public int Iteration { get; }

        internal GH_DataAccess(GH_ComponentParamServer parameters, int iteration)
        {
            this.parameters = parameters;
            Iteration = iteration;
        }

        public bool GetData<T>(int index, ref T destination)
        {
            var data = parameters.Input[index].VolatileData;
            if (data.Count == 0) return false;
            destination = Cast<T>(data[Math.Min(Iteration, data.Count - 1)]);
            return true;
        }

        public bool GetDataList<T>(int index, List<T> list)
        {
            var data = parameters.Input[index].VolatileData;
            if (data.Count == 0) return false;
            list.AddRange(data.Select(Cast<T>));
            return true;
        }

        public bool SetData(int index, object data)
        {
            parameters.Output[index].VolatileData.Add(data);
            return true;
        }

        public bool SetDataList(int index, IEnumerable data)
        {
            parameters.Output[index].VolatileData.AddRange(data.Cast<object>());
            return true;
        }

        private static T Cast<T>(object value) => value is T t ? t : (T)Convert.ChangeType(value, typeof(T));
    }

    public class GH_ComponentParamServer
    {
        public List<GH_Param> Input { get; } = new();
        public List<GH_Param> Output { get; } = new();
    }

    public class GH_Attributes
    {
        public bool Selected { get; set; }
    }

    public interface IGH_PreviewArgs
    {
        DisplayPipeline Display { get; }
        Color WireColour_Selected { get; }
    }

    internal class GH_PreviewArgs : IGH_PreviewArgs
    {
        public DisplayPipeline Display { get; } = new();
        /// <summary>
        /// This colour is fixed here, whereas Grasshopper takes it from the user's display
        /// settings.
        /// </summary>
        public Color WireColour_Selected => Color.LimeGreen;
    }

    public abstract class GH_Component
    {
        private GH_Document document;
        private bool expired = true;

        /// <summary>
        /// The nickname and description are dropped here; Grasshopper keeps them as NickName and
        /// Description.
        /// </summary>
        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name;
            Category = category;
            SubCategory = subCategory;
            RegisterInputParams(new GH_InputParamManager(this, Params.Input));
            RegisterOutputParams(new GH_OutputParamManager(this, Params.Output));
        }

        public string Name { get; }
        public string Category { get; }
        public string SubCategory { get; }
        public GH_ComponentParamServer Params { get; } = new();
        public GH_Attributes Attributes { get; } = new();
        public string Message { get; set; }
        public bool Locked { get; set; }
        /// <summary>
        /// The messages of the exceptions that the last solution of this component threw.
        /// </summary>
        public List<string> RuntimeErrors { get; } = new();

        public virtual GH_Exposure Exposure => GH_Exposure.primary;
        public abstract Guid ComponentGuid { get; }
        protected virtual Bitmap Icon => null;
        public Bitmap Icon_24x24 => Icon;

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);
        protected virtual void AfterSolveInstance() { }
        public virtual void DrawViewportWires(IGH_PreviewArgs args) { }

        public GH_Document OnPingDocument() => document;

        internal void AddedTo(GH_Document doc) => document = doc;

        /// <summary>
        /// Marks this component and all that take its data as to be solved again.
        /// </summary>
        public void ExpireSolution(bool recompute)
        {
            if (!expired)
            {
                expired = true;
                foreach (var recipient in document?.Objects.Where(c => c.Params.Input.Any(p => p.Sources.Any(s => s.Owner == this))) ?? Enumerable.Empty<GH_Component>())
                    recipient.ExpireSolution(false);
            }
            if (recompute) document?.NewSolution(false);
        }

        internal void Solve()
        {
            // Locked is never read, so a locked component is still solved, unlike Grasshopper,
            // which skips it.
            if (!expired) return;
            expired = false;
            foreach (var input in Params.Input)
            {
                input.Sources.ForEach(s => s.Owner.Solve());
                input.CollectData();
            }
            Params.Output.ForEach(p => p.VolatileData.Clear());
            RuntimeErrors.Clear();

            // A required input without data leaves the component unsolved.
            if (Params.Input.All(p => p.Optional || p.VolatileData.Count > 0))
            {
                var iterations = Params.Input.Where(p => p.Access == GH_ParamAccess.item).Select(p => p.VolatileData.Count).DefaultIfEmpty(1).Max();
                for (int i = 0; i < Math.Max(1, iterations); i++)
                {
                    try { SolveInstance(new GH_DataAccess(Params, i)); }
                    catch (Exception e) { RuntimeErrors.Add(e.Message); }
                }
            }
            AfterSolveInstance();
        }
    }

    /// <summary>
    /// The canvas: holds components, solves what is expired (sources first), runs scheduled
    /// solutions and draws previews.
    /// </summary>
    public class GH_Document
    {
        public delegate void GH_ScheduleDelegate(GH_Document doc);

        private readonly List<GH_ScheduleDelegate> scheduled = new();

        public List<GH_Component> Objects { get; } = new();

        public void AddObject(GH_Component component)
        {
            component.AddedTo(this);
            Objects.Add(component);
        }

        public void NewSolution(bool expireAllObjects)
        {
            if (expireAllObjects) Objects.ForEach(c => c.ExpireSolution(false));
            Objects.ForEach(c => c.Solve());
        }

        /// <summary>
        /// No clock runs here: the callback waits for RunScheduledSolution.
        /// </summary>
        public void ScheduleSolution(int delay, GH_ScheduleDelegate callback) => scheduled.Add(callback);

        /// <summary>
        /// Runs the callbacks scheduled so far, then solves again what they expired; false when
        /// nothing was scheduled.
        /// </summary>
        public bool RunScheduledSolution()
        {
            if (scheduled.Count == 0) return false;
            var callbacks = scheduled.ToList();
            scheduled.Clear();
            callbacks.ForEach(callback => callback(this));
            NewSolution(false);
            return true;
        }

        /// <summary>
        /// Calls every component's DrawViewportWires and returns what the display recorded.
        /// </summary>
        public DisplayPipeline DrawViewportWires()
        {
            var args = new GH_PreviewArgs();
            Objects.ForEach(c => c.DrawViewportWires(args));
            return args.Display;
        }
    }
}
