namespace Brimeto.Brasatec
{
    /// <summary>
    /// Listens for drivers becoming ready.
    /// </summary>
    public interface IDriverReadyListener
    {
    }
}
