/*
 * Flashes an LCD firmware image through a COM port and reports progress through a message
 * callback. Update selects the port, waits two seconds, checks that the image exists, starts the
 * flash, then polls every 500 ms. The polling stops when UpdateFinished sets IsUploadFinshed or
 * after 21 polls. UpdateFinished reports success or failure according to UpdateSuccess.
 */
using torveNex.App.FWUpdate;
using System.IO;
using System.Threading;

namespace torveNex.App.ViewModels.UpdateFW {
    class LCD3Update {
        /// <summary>
        /// The path is built from the process's current working directory.
        /// </summary>
        readonly string LCDFWPath = Directory.GetCurrentDirectory() + @"\FW\LCD3\cFirmc122.bin";
        public int COMPort = -1;
        public bool EraseSuccess;
        public bool ProgramSuccess;
        public bool VerifySuccess;
        public bool UpdateSuccess;
        public bool IsUploadFinshed;
        public int Tick;
        public string Name;
        /// <summary>
        /// Becomes true once Tick passes 20, which is the same limit the polling loop uses.
        /// </summary>
        public bool Timeout { get { return Tick > 20; } }

        public void Update(System.IntPtr MSGHandle, UpdateMessageDelegate updateMessage) {
            string message = Language.UpdateFW_MS0010 + " " + Name + " ," + Language.UpdateFW_MS0011;
            updateMessage?.Invoke(message);
            FWUpdateLCD3API.DoInsertComPort(COMPort);
            Thread.Sleep(2000);
            if (!File.Exists(LCDFWPath)) {
                updateMessage?.Invoke(Language.UpdateFW_MS0012);
                return;
            }
            FWUpdateLCD3API.ProgramFlashData(MSGHandle, 0x60300000, LCDFWPath, 0);
            // Tick is incremented before each check and never reset. On a fresh instance, the 21st
            // pass times out after 20 sleeps of 500 ms, about 10 seconds. A repeated Update on the
            // same instance starts from the old count.
            while (true) {
                Tick++;
                //下载完成
                if (IsUploadFinshed)
                    break;
                //超时
                if (Tick > 20) {
                    message = Language.UpdateFW_MS0001 + "\n" + Language.UpdateFW_MS0013;
                    updateMessage?.Invoke(message);
                    break;
                }
                Thread.Sleep(500);
            }
        }

        public void UpdateFinished(UpdateMessageDelegate updateMessage) {

            // Set first so that the polling loop in Update exits on its next pass.
            IsUploadFinshed = true;

            //更新成功
            if (UpdateSuccess) {
                string message = Name + " " + Language.UpdateFW_MS0015;

                updateMessage?.Invoke(message);
            } else {
                //更新失败
                string message = Language.UpdateFW_MS0001;
                updateMessage?.Invoke(message);
            }
        }
    }
}
