/*
 * Agreement dialog whose OK and Close both close it, leaving IsSign true or false to show which
 * was used.
 */
using torveNex.App.EventMessages;
using torveNex.Web.nordeTiaServer;
using Stylet;

namespace torveNex.App.ViewModels.Login
{
    public class ProtocolViewModel: Screen
    {
        public bool IsSign;

        public void Close()
        {
            IsSign = false;
            this.RequestClose();
        }
        public void OK()
        {
            IsSign = true;
            this.RequestClose();
        }



    }
}
