namespace Brimeto.Brasatec
{
    /// <summary>
    /// A sensor. Drivers must be built against the version of the assembly holding this type.
    /// </summary>
    public interface ISensor
    {
    }
}
