/*
 * Holds an image clip's scale, X and Y translation and rotation as bindable values. Each setter
 * stores a new value and raises a Stylet property-change notification under the property's name,
 * skipping both when the value equals the stored one.
 */
using Stylet;

namespace torveNex.App.ViewModels.HardwareControl1.Device.LCD
{
    public class ImageClipModel : PropertyChangedBase
    {
        public float Scale
        {
            get => m_Scale;
            set
            {
                // Exact float equality is used, so a value differing only by rounding still counts
                // as a change and notifies listeners.
                if (m_Scale == value)
                {
                    return;
                }
                m_Scale = value;
                // The string must match the property name exactly, since bindings listen for that
                // name.
                NotifyOfPropertyChange("Scale");
            }
        }
        /// <summary>
        /// Starts at 1, while the translation and rotation fields start at 0.
        /// </summary>
        private float m_Scale = 1;

        public float TranslateX
        {
            get => m_TranslateX;
            set
            {
                if (m_TranslateX == value)
                {
                    return;
                }
                m_TranslateX = value;
                NotifyOfPropertyChange("TranslateX");
            }
        }
        private float m_TranslateX;


        public float TranslateY
        {
            get => m_TranslateY;
            set
            {
                if (m_TranslateY == value)
                {
                    return;
                }
                m_TranslateY = value;
                NotifyOfPropertyChange("TranslateY");
            }
        }
        private float m_TranslateY;

        public float Rotate
        {
            get => m_Rotate;
            set
            {
                if (m_Rotate == value)
                {
                    return;
                }
                m_Rotate = value;
                NotifyOfPropertyChange("Rotate");
            }
        }
        private float m_Rotate;
    }

}
