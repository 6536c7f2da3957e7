using evreNia.Notebook.Contracts;

namespace evreNia.Selvorio
{
    /// <summary>
    /// The Selvorio module as the notebook loader sees it.
    /// </summary>
    public interface ISelvorioAPI : INotebookAPI
    {
    }
}
