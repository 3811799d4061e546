namespace nuance
{
    /// <summary>
    /// Marks the object a command reports to. The command only keeps it; results reach the pages
    /// through the commands' static events.
    /// </summary>
    public interface INuanceCommandResult
    {
    }
}
