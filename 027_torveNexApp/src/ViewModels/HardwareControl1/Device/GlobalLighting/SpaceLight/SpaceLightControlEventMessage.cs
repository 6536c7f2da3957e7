/*
 * Holds one open-or-closed flag carried as a space light control event.
 */
namespace torveNex.App.ViewModels.HardwareControl1.Device.GlobalLighting.SpaceLight {

    public class SpaceLightControlEventMessage {
        /// <summary>
        /// Defaults to false until assigned.
        /// </summary>
        public bool IsOpen {
            set;
            get;
        }
    }

}
