/*
 * A check box that, when its template is applied, switches to the NotebookCheckboxStyle resource,
 * looks up four named Path parts in the template, and fills each one with fixed vector geometry
 * parsed from path markup strings.
 */
using System.Windows;

namespace torveNex.App.Controls
{
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;

    internal class NotebookCheckBox : CheckBox
    {
        /// <summary>
        /// These hold the template parts and are looked up again each time a template is applied.
        /// </summary>
        private Path ExternalPath;
        private Path InternalPath;
        private Path BorderPath;
        private Path BorderPath1;

        public override void OnApplyTemplate()
        {
            // FindResource throws if the key is not found; the as-cast yields null if the resource
            // is not a Style.
            Style = FindResource("NotebookCheckboxStyle") as Style;
            ExternalPath = GetTemplateChild("ExternalPath") as Path;
            InternalPath = GetTemplateChild("InternalPath") as Path;
            BorderPath = GetTemplateChild("BorderPath") as Path;
            BorderPath1 = GetTemplateChild("BorderPath1") as Path;

            // If any part is absent or is not a Path, no geometry is assigned, and all four keep
            // what the template defined.
            if (ExternalPath == null || InternalPath == null || BorderPath == null || BorderPath1 == null)
            {
                return;
            }

            // Geometry.Parse reads path markup, and a malformed string throws here before any Data
            // is set.
            var a1 = Geometry.Parse(
                "M13.99988930130005,12L56.99988930130005,12L56.99988930130005,35.9664L66.02618930130005,47.5L3.938389301300049,47.5L13.99988930130005,35.3203L13.99988930130005,12ZM55.99988930130005,13L55.99988930130005,35L14.99988930130005,35L14.99988930130005,13L55.99988930130005,13ZM14.73548930130005,36L55.75638930130005,36L63.97378930130005,46.5L6.061559301300049,46.5L14.73548930130005,36ZM57.51118930130005,42.25L53.62228930130005,37.25L16.88768930130005,37.25L12.443269301300049,42.25L57.51118930130005,42.25ZM53.37768930130005,37.75L56.48878930130005,41.75L13.556699301300048,41.75L17.11228930130005,37.75L53.37768930130005,37.75ZM31.86618930130005,43.25L30.79198930130005,44.8613L30.53288930130005,45.25L39.46708930130005,45.25L38.13378930130005,43.25L31.86618930130005,43.25ZM31.46708930130005,44.75L38.532889301300045,44.75L37.86618930130005,43.75L32.13378930130005,43.75L31.46708930130005,44.75Z");
            ExternalPath.Data = a1;
            var a2 = Geometry.Parse(
                "M17,15L54,15L54,33L17,33L17,15Z");
            InternalPath.Data = a2;
            var a3 = Geometry.Parse(
                "M0,54L0,6L6,0L64,0L70,6L70,54L64,60L6,60L0,54ZM6.41421,59L63.5858,59L69,53.5857L69,6.41431L63.5858,1L6.41421,1L1,6.41421L1,53.5858L6.41421,59Z");
            BorderPath.Data = a3;
            var a4 = Geometry.Parse(
                "M0,23L1,23L1,6.41421L6.41421,1L23,1L23,0L6,0L0,6L0,23Z");
            BorderPath1.Data = a4;
        }
    }
}
