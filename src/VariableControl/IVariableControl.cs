namespace Dragonfly3D.VariableControl
{
    /// <summary>
    /// Marks a control of node coordinates or bar forces that the geometry step applies.
    /// </summary>
    public interface IVariableControl
    {
    }
}
