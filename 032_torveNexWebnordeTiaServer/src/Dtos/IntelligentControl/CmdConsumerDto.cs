/*
 * Carries one command's state for a user: its switch state, whether it ran, and when.
 */
using System;

namespace torveNex.Web.nordeTiaServer.Dtos.IntelligentControl
{
    public class CmdConsumerDto
    {
        public string CmdId { get; set; }
        public string UserId { get; set; }
        public int SwitchState { get; set; }
        public bool IsExecute { get; set; }
        public DateTime ExecuteTime { get; set; }
    }
}
