/*
 * Holds two icon shapes that are parsed once, when the class is first used, and then shared
 * read-only by every checkbox. A caller picks one with ResolveIcon and sizes the checkbox with
 * ApplyIconMetrics. Both methods treat Microphone as the only special case and give every other
 * kind the speaker.
 */
namespace torveNex.App.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Frozen icon <see cref="Geometry"/> definitions for the device enable/mute checkbox.
    /// </summary>
    public static class DeviceEnableCheckBoxGeometries
    {
        /// <summary>
        /// Its coordinates span about 16 units in both directions, which matches the 16 by 16 size
        /// that ApplyIconMetrics gives any kind other than Microphone.
        /// </summary>
        public static readonly Geometry Speaker = Parse(
            "M0,11L0,5L1,4L3.5,4L8,0L9,1L9,15L7.5,16L3.5,12L1,12L0,11Z" +
            "M13.003178,1.9844971C13.192676,1.9844971,13.375371,2.0550075,13.515589,2.1822603" +
            "Q16.000004,4.436759,16.000004,7.9677658Q16.000004,11.493191,13.522483,13.797641" +
            "C13.381478,13.928805,13.19591,14.001738,13.003178,14.001738" +
            "C12.582472,14.001738,12.241425,13.661272,12.241425,13.241287" +
            "C12.241425,13.030289,12.329239,12.828776,12.483767,12.684823" +
            "Q14.476193,10.831412,14.476193,7.9677658Q14.476193,5.1096954,12.490766,3.3076386" +
            "C12.331961,3.1635156,12.241425,2.9592025,12.241425,2.7449493" +
            "C12.241425,2.3249631,12.582472,1.9844971,13.003178,1.9844971Z" +
            "M10.81905,4.4184303C10.99725,4.4184303,11.169813,4.4807997,11.306711,4.5946865" +
            "Q12.800003,5.8367729,12.800003,7.9677658Q12.800003,10.039891,11.378787,11.576687" +
            "C11.234584,11.732642,11.031653,11.82134,10.81905,11.82134" +
            "C10.398346,11.82134,10.057297,11.480874,10.057297,11.060887" +
            "C10.057297,10.869718,10.129422,10.685561,10.259198,10.544987" +
            "Q11.276194,9.4451246,11.276194,7.9677658Q11.276194,6.5492697,10.331387,5.7630777" +
            "C10.157715,5.618597,10.057297,5.4045696,10.057297,5.1788826" +
            "C10.057297,4.7588968,10.398346,4.4184303,10.81905,4.4184303Z",
            FillRule.Nonzero);

        /// <summary>
        /// Its coordinates span 0 to 12 across and 0 to 16 down, which is why ApplyIconMetrics
        /// gives the microphone a narrower 12 by 16 box.
        /// </summary>
        public static readonly Geometry Microphone = Parse(
            "M2.9998546,3.1219516L2.9998546,8.1951227C2.9998546,9.9193287,4.3430176,11.317074,5.9998922,11.317074" +
            "C7.6567678,11.317074,8.9999304,9.9193287,8.9999304,8.1951227" +
            "L8.9999304,3.1219516C8.9999304,1.3977455,7.6567678,0,5.9998922,0" +
            "C4.3430176,0,2.9998546,1.3977455,2.9998546,3.1219516Z" +
            "M0,7.41467C0,6.9837046,0.33572346,6.6343369,0.74985963,6.6343369" +
            "C1.1639953,6.6343369,1.4997189,6.9837046,1.4998686,7.41467" +
            "Q1.4998686,9.7451086,2.6881912,11.11078Q3.8864236,12.487839,5.9999251,12.487844" +
            "Q8.1134272,12.487839,9.3116589,11.11078Q10.499983,9.7451086,10.500133,7.4146686" +
            "C10.500133,6.9837031,10.835856,6.6343369,11.24999,6.6343369" +
            "C11.664126,6.6343369,11.999849,6.9837046,12,7.4146686Q12,10.346824,10.423571,12.158528" +
            "Q9.0071907,13.78629,6.7499018,14.012355L6.7499018,16.000002L5.2498832,16.000002" +
            "L5.2498832,14.012352Q2.9926391,13.786269,1.5762808,12.158528Q0,10.346826,0,7.41467Z",
            FillRule.Nonzero);

        public static Geometry ResolveIcon(DeviceEnableCheckBoxIconKind kind)
        {
            // Any other value, including an undefined value cast to the enum, falls through to the
            // speaker shape.
            return kind == DeviceEnableCheckBoxIconKind.Microphone ? Microphone : Speaker;
        }

        /// <summary>
        /// Sets the icon size that matches the given icon kind.
        /// </summary>
        public static void ApplyIconMetrics(DeviceEnableCheckBoxIconKind kind, DeviceEnableCheckBox checkBox)
        {
            // A null checkBox throws a NullReferenceException on the first property set, because
            // nothing checks it first.
            if (kind == DeviceEnableCheckBoxIconKind.Microphone)
            {
                checkBox.IconWidth = 12;
                checkBox.IconHeight = 16;
                return;
            }

            // Speaker and every unknown kind get a square box, so a new kind added to the enum
            // will default to these speaker sizes.
            checkBox.IconWidth = 16;
            checkBox.IconHeight = 16;
        }

        private static Geometry Parse(string data, FillRule fillRule = FillRule.Nonzero)
        {
            var geo = Geometry.Parse(data);
            // The fill rule is only set when the parsed result is a PathGeometry. Any other
            // Geometry type keeps whatever fill rule the parse gave it.
            if (geo is PathGeometry pathGeometry)
            {
                pathGeometry.FillRule = fillRule;
            }

            // Freezing must come after the fill rule is set, because a frozen Freezable throws
            // when it is changed. Once frozen, the shared instance can be used safely by many
            // elements and threads.
            geo.Freeze();
            return geo;
        }
    }
}
