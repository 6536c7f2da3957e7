/*
 * Declares two parameterless methods for checking the power minimum and maximum.
 */
namespace torveNex.App.ViewModelInterface
{
    /// <summary>
    /// NoteBook视图接口
    /// </summary>
    public interface INoteBookViewModel
    {
        void CheckPowerMin();
        void CheckPowerMax();
    }
}
