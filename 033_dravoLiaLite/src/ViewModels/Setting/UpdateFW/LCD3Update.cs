/*
 * Flashes one LCD device on one COM port and records the outcome. Update registers the port,
 * starts the flash against a window handle that receives the library's messages, then polls every
 * half second until UpdateFinished sets IsUploadFinshed or Tick passes 20. LCD3UpdateViewModel
 * resets Tick and sets the stage and success flags from those messages, so the flags mean
 * something only after Update returns.
 */
using dravoLia.Lite.Service;
using torveNex.Contracts.LCD;
using torveNex.Utils;
using Newtonsoft.Json;
using Stylet;
using System;
using System.IO;
using System.Threading;

namespace dravoLia.Lite.ViewModels.Setting.UpdateFW
{
    internal class LCD3Update
    {
        public bool EraseSuccess = false;
        public bool ProgramSuccess = false;
        public bool VerifySuccess = false;
        public bool UpdateSuccess = false;
        public bool IsUploadFinshed = false;
        public int Tick = 0;
        public string Name;
        public bool Timeout
        {
            get
            {
                return Tick > 20;
            }
        }
        public int COMPort = -1;
        private string LCDFWPath = Directory.GetCurrentDirectory() + "\\FW\\LCD3\\cFirmc126_0x60100000.bin";
        public void Update(IntPtr MSGHandle,UpdateMessageDelegate updateMessage)
        {
            String msg = Language.UpdateFW_MS0010 + " " + this.Name + " ," + Language.UpdateFW_MS0011;
            updateMessage?.Invoke(msg);
            FWUpdateLCD3API.DoInsertComPort(this.COMPort);
            Thread.Sleep(2000);

            if (!File.Exists(this.LCDFWPath))
            {
                updateMessage?.Invoke(Language.UpdateFW_MS0012);
                // Returning here leaves Tick at 0 and UpdateSuccess false, so the caller sees a
                // failure rather than a timeout.
                return;
            }
            FWUpdateLCD3API.ProgramFlashData(MSGHandle, 1611661312, this.LCDFWPath, 0);
            while (true)
            {
                // Tick is zeroed by every progress or information message, so it reaches 21 only
                // after twenty 500 ms sleeps, about ten seconds, with no message; Timeout then
                // reads true for the caller.
                Tick++;
                if (IsUploadFinshed)
                {
                    break;
                }
                if (Tick > 20)
                {
                    msg = Language.UpdateFW_MS0001 + "\n" + Language.UpdateFW_MS0013;
                    updateMessage?.Invoke(msg);
                    return;
                }
                Thread.Sleep(500);
            }
        }
        public void UpdateFinished(UpdateMessageDelegate updateMessage)
        {
            IsUploadFinshed = true;
            if (UpdateSuccess)
            {
                var msg = this.Name + " " + Language.UpdateFW_MS0015;
                updateMessage?.Invoke(msg);
            }
            else
            {
                var msg = Language.UpdateFW_MS0001;
                updateMessage?.Invoke(msg);
            }
        }
    }
}
