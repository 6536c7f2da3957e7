using System;
using System.Diagnostics;
using System.IO;

namespace torveNex.Contracts.LED
{
    /// <summary>
    /// Tool that for nordeTiaAudio
    /// </summary>
    public class nordeTiaAudioHelper
    {

        /// <summary>
        /// installing driver
        /// </summary>
        public static void InstallingHeadsetDriver()
        {
            try
            {
                // Each installer runs only when its driver's INF is absent from the driver store
                // and the setup program sits in the program folder.
                if (!System.IO.File.Exists(@"C:\Windows\System32\DriverStore\FileRepository\nordetia_dna.inf_amd64_6bb379c0ea186b1f\NORDETIA_DNA.Inf"))
                {
                    string digitalEXEPath = AppDomain.CurrentDomain.BaseDirectory + "nordeTiaDNADriver\\nordeTiaDNA_Setup.exe";
                    if (System.IO.File.Exists(digitalEXEPath))
                    {
                        RunExe(digitalEXEPath);
                    }
                }

                if (!System.IO.File.Exists(@"C:\Windows\System32\DriverStore\FileRepository\nordetia_dnas.inf_amd64_ab268b04d94880a0\NORDETIA_DNAS.Inf"))
                {
                    string digitalEXEPath = AppDomain.CurrentDomain.BaseDirectory + "nordeTiaDNAsDriver\\nordeTiaDNAS_Setup.exe";
                    if (System.IO.File.Exists(digitalEXEPath))
                    {
                        RunExe(digitalEXEPath);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        private static void RunExe(string nordeTiaAudioPath)
        {
            using (Process SetupExe = new Process())
            {
                SetupExe.StartInfo.FileName = nordeTiaAudioPath;
                // The Process is disposed right after
                // Start, so the installer is not waited on and its result is never checked.
                SetupExe.StartInfo.UseShellExecute = true;
                SetupExe.StartInfo.RedirectStandardInput = false;
                SetupExe.StartInfo.RedirectStandardOutput = false;
                SetupExe.StartInfo.RedirectStandardError = false;
                SetupExe.StartInfo.CreateNoWindow = true;
                // Verb is used only with UseShellExecute set to true, as here, so runas
                // requests elevation.
                SetupExe.StartInfo.Verb = "runas";
                SetupExe.Start();
            }
        }
    }
}
