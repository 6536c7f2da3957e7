/*
 * Holds a scale, an X and Y translation and a rotation as bindable floats. Each raises a change
 * notification through Stylet's PropertyChangedBase only when the new value differs from the old
 * one.
 */
using evreNia.Contracts.LCD;
using torveNex.Contracts.LCD;
using torveNex.ConfigManager;
using torveNex.Web;
using Stylet;
using torveNex;

namespace dravoLia.Lite.ViewModels.Hardware.LCD
{
    public class ImageClipModel : PropertyChangedBase
    {
        /// <summary>
        /// Scale starts at 1 and the others at 0, so a new instance describes no scaling, shift or
        /// rotation.
        /// </summary>
        private float scale=1;

        public float Scale
        {
            get { return scale; }
            set
            {
                // The comparison is exact, so any different value notifies, however small the
                // difference. NaN never equals itself, so assigning NaN always notifies.
                if (scale == value)
                {
                    return;
                }
                scale = value;
                NotifyOfPropertyChange("Scale");
            }
        }

        private float translateX;

        public float TranslateX
        {
            get { return translateX; }
            set
            {
                if (translateX == value)
                {
                    return;
                }
                translateX = value;
                NotifyOfPropertyChange("TranslateX");
            }
        }

        private float translateY;

        public float TranslateY
        {
            get { return translateY; }
            set
            {
                if (translateY == value)
                {
                    return;
                }
                translateY = value;
                NotifyOfPropertyChange("TranslateY");
            }
        }

        private float rotate;

        public float Rotate
        {
            get { return rotate; }
            set
            {
                if (rotate == value)
                {
                    return;
                }
                rotate = value;
                NotifyOfPropertyChange("Rotate");
            }
        }
    }
}
