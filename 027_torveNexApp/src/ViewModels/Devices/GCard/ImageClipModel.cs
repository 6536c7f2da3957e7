/*
 * Each setter stores a new float and raises a change notice only when the value differs, using
 * Stylet's PropertyChangedBase, so bound views redraw once per real edit.
 */
using Stylet;

namespace torveNex.App.ViewModels.Devices.GCard
{
    public class ImageClipModel : PropertyChangedBase
    {
        /// <summary>
        /// Starts at 1 so the picture begins unscaled, while both shifts and the rotation start at
        /// zero.
        /// </summary>
        private float scale = 1;

        public float Scale
        {
            get => scale;
            set
            {
                // The exact float comparison skips repeated assignments, yet 1f and 1.0000001f
                // still count as a change.
                if (scale == value) return;
                scale = value;
                NotifyOfPropertyChange(nameof(Scale));
            }
        }
        private float translateX;

        public float TranslateX
        {
            get => translateX;
            set
            {
                if (translateX == value) return;
                translateX = value;
                NotifyOfPropertyChange(nameof(TranslateX));
            }
        }
        private float translateY;

        public float TranslateY
        {
            get => translateY;
            set
            {
                if (translateY == value) return;
                translateY = value;
                NotifyOfPropertyChange(nameof(TranslateY));
            }
        }
        private float rotate;

        public float Rotate
        {
            get => rotate;
            set
            {
                if (rotate == value) return;
                rotate = value;
                NotifyOfPropertyChange(nameof(Rotate));
            }
        }
    }
}
