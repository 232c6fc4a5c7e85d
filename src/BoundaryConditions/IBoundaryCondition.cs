namespace Dragonfly3D.BoundaryConditions
{
    /// <summary>
    /// Marks a load or a support that a model applies to its nodes.
    /// </summary>
    public interface IBoundaryCondition
    {
    }
}
