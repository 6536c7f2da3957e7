/*
 * Pauses (Close true) or resumes (Close false) the desk pet, e.g. while a game runs.
 */
namespace torveNex.App.EventMessages
{
    public class CloseVPetEventMessage
    {
        public bool Close { get; set; }
    }
}
