/*
 * Plain data holder with one settable flag, IsOpen, which defaults to false.
 */
namespace torveNex.App.ViewModels.HardwareControl.SpaceLight
{
  public class SpaceLightControlEventMessage
  {
    public SpaceLightControlEventMessage()
    {
    }

    public bool IsOpen { get; set; }
  }
}
