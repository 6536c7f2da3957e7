/*
 * Holds the two image sources for a QR code popup: the code itself and its surrounding frame.
 * SetQrCode assigns both, and Close asks the conductor or window to close the screen.
 */
using Stylet;
using System;

namespace torveNex.App.ViewModels.PlayerClub.MyCoolection
{
    public class QrCodeViewModel : Screen
    {
        private string qrCodeSource;
        private string frameSource;

        public string QrCodeSource
        {
            get => qrCodeSource;
            set
            {
                if (string.Equals(qrCodeSource, value, StringComparison.Ordinal))
                {
                    return;
                }

                qrCodeSource = value;
                OnPropertyChanged(nameof(QrCodeSource));
            }
        }

        public string FrameSource
        {
            get => frameSource;
            set
            {
                if (string.Equals(frameSource, value, StringComparison.Ordinal))
                {
                    return;
                }

                frameSource = value;
                OnPropertyChanged(nameof(FrameSource));
            }
        }


        /// <summary>
        /// Each setter raises a change only when its string differs by ordinal comparison, so
        /// passing the same values again notifies nothing.
        /// </summary>
        public void SetQrCode(string QrCode, string Frame)
        {
            QrCodeSource = QrCode;
            FrameSource = Frame;
        }

        public void Close()
        {
            RequestClose();
        }
    }
}
