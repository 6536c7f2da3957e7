/*
 * Contract for reordering a queue item between two indexes, plus an enum of two LCD image pages.
 */
namespace torveNex.App.ViewModels.HardwareControl1.Device.LCD
{
    public interface IMovableQueue
    {
        void MoveQueueItem(int fromIndex, int toIndex);
    }

    public enum ImagePage
    {
        LCD40_50,
        LCD30
    }
}
