/*
 * Holds one scalar unknown with a name, an active flag and its place in the model's global
 * variable list. Id_global stays -1 until the model numbers it, and Clone keeps it.
 */
namespace Dragonfly3D.General
{
    public class Variable
    {
        public int Id_global { get; set; } = -1;
        public double Value { get; set; }
        public bool IsActive { get; set; }
        public string Name { get; set; }
        private Variable(double value, bool isActive, string name)
        {
            Value    = value;
            IsActive = isActive;
            Name     = name;
        }
        public static Variable Create(double value, string name, bool isActive = true) => new(value, isActive ,name);
        public Variable Clone() => new (Value, IsActive, Name) {Id_global = Id_global};

        public override string ToString() => $"{Name}, <{Value}>, <{IsActive}>, <{Id_global}>";
    }
}
