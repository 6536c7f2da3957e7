/*
 * Carries an LCD image upload status as an integer payload.
 */
namespace torveNex.App.EventMessages
{
    public class LCDUploadImageEventMessage
    {
        public int UploadStatus { get; set; }
    }
}
