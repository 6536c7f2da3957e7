/*
 * Holds a scale, an X/Y translation and a rotation as bindable floats, each raising a Stylet
 * change notification only when its value actually changes.
 */
using Stylet;

namespace torveNex.App.ViewModels.HardwareControl.GCard
{
    public class ImageClipModel : PropertyChangedBase
    {
        public ImageClipModel()
        {
        }

        /// <summary>
        /// Starts at 1, the neutral scale factor, while the translation and rotation values start
        /// at 0.
        /// </summary>
        private float scale = 1f;

        public float Scale
        {
            get => scale;
            set
            {
                // Exact float equality skips redundant notifications; NaN never equals itself, so
                // assigning NaN always notifies.
                if (scale == value)
                    return;

                scale = value;
                // The lambda gives Stylet the property name, so renaming the property keeps the
                // notification in step.
                NotifyOfPropertyChange(() => Scale);
            }
        }

        private float translateX = 0f;

        public float TranslateX
        {
            get => translateX;
            set
            {
                if (translateX == value)
                    return;

                translateX = value;
                NotifyOfPropertyChange(() => TranslateX);
            }
        }

        private float translateY = 0f;

        public float TranslateY
        {
            get => translateY;
            set
            {
                if (translateY == value)
                    return;

                translateY = value;
                NotifyOfPropertyChange(() => TranslateY);
            }
        }

        private float rotate = 0;

        public float Rotate
        {
            get => rotate;
            set
            {
                if (rotate == value)
                    return;

                rotate = value;
                NotifyOfPropertyChange(() => Rotate);
            }
        }
    }
}
