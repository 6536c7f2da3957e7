/*
 * Names three kinds of progress value, Normal, Load and Heat, numbered 0–2.
 */
namespace dravoLia.Lite.BindingModels
{
    public enum ProgressValueType
    {
        Normal,
        Load,
        Heat
    }
}
