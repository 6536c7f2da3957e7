/*
 * Runs a PresentMon capture process and turns its output into a per-second frame rate for
 * whichever process owns the foreground window. StartCaptureService starts a one-second timer,
 * ends any earlier capture session, then launches the executable with redirected output. Each
 * non-blank output line is pushed to a string observable; lines with 16 comma fields whose process
 * id matches the foreground process add their last field, a timestamp, to a shared list. Each
 * timer tick refreshes the foreground process and publishes a FramerateInfo averaged over that
 * list. The list is locked on every access because output callbacks and timer ticks run on
 * different threads.
 */
using Castle.Core.Logging;
using torveNex.Contracts.PresentMon;
using torveNex.Utils;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Subjects;
using System.Timers;

namespace torveNex.PresentMonInterface
{
    public class PresentMonCaptureService : IPresentMonCaptureService, IDisposable
    {
        //exe file name
        private readonly string PresentMonFileName = "PresentMon\\torveNex.PresentMon.exe";

        /// <summary>
        /// Receives every non-blank stdout line of the capture process unchanged, before any
        /// parsing.
        /// </summary>
        private readonly Subject<string> _outputDataStream;
        public IObservable<string> PresentMonOutputDataStream => _outputDataStream;

        /// <summary>
        /// Receives one FramerateInfo per timer tick while the timer runs, even when no frame data
        /// exists.
        /// </summary>
        private readonly Subject<FramerateInfo> _FramerateInfoSubject;
        public IObservable<FramerateInfo> FramerateInfoObservable => _FramerateInfoSubject;

        //current foreground process
        private Process curProcess = null;

        //current foreground window handle
        private IntPtr foregroundWindow = IntPtr.Zero;

        //detect foreground process timer
        private Timer DetectedTimer = new Timer();

        //framerate time list
        private List<double> framerateTimes = new List<double>();

        private ILogger logger;
        public PresentMonCaptureService(ILoggerFactory loggerFactory)
        {
            logger = loggerFactory.Create(GetType());
            _outputDataStream = new Subject<string>();
            _FramerateInfoSubject = new Subject<FramerateInfo>();

            // An interval of 1000 ms means subscribers get roughly one update per second.
            DetectedTimer.Interval = 1000;
            DetectedTimer.Elapsed += (s, e) =>
            {
                //get foreground process
                GetForegroundWindow();

                //new framerate info
                var info = new FramerateInfo()
                {
                    ProcessName = "--",
                };

                // With no foreground process the info keeps ProcessName "--" and default rate
                // fields.
                if (curProcess != null)
                {
                    info.ProcessId = curProcess.Id;
                    info.ProcessName = curProcess.ProcessName;
                }
                double pass;
                lock (framerateTimes)
                {
                    // One timestamp gives no interval, so the info goes out with only process
                    // fields and the return leaves the tick handler.
                    if (framerateTimes.Count < 2)
                    {
                        //if not data, push directly
                        _FramerateInfoSubject.OnNext(info);
                        return;
                    }

                    //average frame time
                    pass = (framerateTimes.Last() - framerateTimes.First()) / (framerateTimes.Count - 1);
                }
                // The mean interval is the span between the oldest and newest timestamps divided
                // by the gaps, e.g. 7 entries from 10.000 to 10.100 give 0.1 / 6 ≈ 0.01667 and a
                // rate of Math.Round(60.0) = 60. A zero span would make 1 / pass infinite, so the
                // rate fields stay unset.
                if (pass != 0)
                {
                    var rate = Math.Round(1 / pass);
                    info.Framerate = (int)rate;
                    info.FramerateTime = pass;
                }
                _FramerateInfoSubject.OnNext(info);
            };
        }

        /// <summary>
        /// StartCaptureService
        /// </summary>
        /// <returns></returns>
        public bool StartCaptureService()
        {
            // The timer starts before the try block, so it keeps ticking even when the launch
            // fails and false is returned.
            DetectedTimer.Start();
            try
            {
                // Ends a capture left from an earlier run before a new one starts with the same
                // session name.
                TryKillPresentMon();

                // -output_stdout sends the capture rows through the redirected standard output
                // read below.
                Process presentMonProvider = new Process
                {
                    StartInfo = new ProcessStartInfo()
                    {
                        //capture cmd
                        FileName = PresentMonFileName,
                        Arguments = "-session_name torveNex_PresentMon -stop_existing_session -output_stdout -qpc_time_s",
                        UseShellExecute = false,
                        //redirect standard output
                        RedirectStandardOutput = true,
                        //redirect standard error
                        RedirectStandardError = true,
                        //redirect standard input
                        RedirectStandardInput = true,
                        //no new seperate window
                        CreateNoWindow = true,
                        Verb = "runas"
                    },
                    EnableRaisingEvents = true,
                };

                //catch output event
                presentMonProvider.OutputDataReceived += (object sender, DataReceivedEventArgs e) =>
                {
                    //PresentMon always output empty data when stop
                    if (!string.IsNullOrWhiteSpace(e.Data))
                    {
                        //notifactions
                        _outputDataStream.OnNext(e.Data);

                        // Only lines that passed the blank check reach parsing.
                        AddFramerateTime(e.Data);
                    }
                };

                //catch error event
                presentMonProvider.ErrorDataReceived += (object sender, DataReceivedEventArgs e) =>
                {
                    // A null Data marks the end of the error stream and is not logged.
                    if (e.Data != null)
                    {
                        logger.Error(e.Data.ToString());
                    }
                };

                // The process object disposes itself once it exits, so this method keeps no
                // reference to it.
                presentMonProvider.Exited += (object sender, EventArgs e) =>
                {
                    presentMonProvider.WaitForExit();
                    presentMonProvider.Dispose();
                };

                // The asynchronous reads can begin only after Start; the handlers fire only once
                // they have begun.
                presentMonProvider.Start();
                presentMonProvider.BeginOutputReadLine();
                presentMonProvider.BeginErrorReadLine();
                return true;
            }
            catch (Exception error)
            {
                // Any failure in the launch steps is logged and reported as false.
                logger.Error(error.ToString());
                return false;
            }
        }

        /// <summary>
        /// resolve framerate data from string,then add in framerate time list
        /// </summary>
        /// <param name="presentMonStr"></param>
        private void AddFramerateTime(string presentMonStr)
        {
            //seperate string array by comma ","
            var strs = presentMonStr.Split(',');

            //the content line
            if (strs.Count() != 16)
            {
                // Lines with any other field count add nothing to the list.
                return;
            }
            // Exceptions from a malformed line are caught here so they never leave the output
            // callback.
            try
            {
                //get process id
                if (int.TryParse(strs[1], out int pid))
                {
                    //same process
                    if (curProcess != null && pid == curProcess.Id)
                    {
                        // Rows for any process other than the current foreground one are dropped.
                        lock (framerateTimes)
                        {
                            //remove oldest framerate time
                            if (framerateTimes.Count > 128)
                            {
                                // Removal happens before the add, so the list tops out at 129
                                // timestamps: at 129 one is removed and one added.
                                framerateTimes.RemoveAt(0);
                            }
                            // The invariant culture reads '.' as the decimal separator on any
                            // locale; an unparsable field adds nothing.
                            if (double.TryParse(strs.Last(), NumberStyles.Float, CultureInfo.InvariantCulture, out double time))
                            {
                                framerateTimes.Add(time);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stop Capture
        /// </summary>
        public bool StopCaptureService()
        {
            // Stops publishing before ending the capture process.
            DetectedTimer.Stop();
            TryKillPresentMon();
            return true;
        }

        /// <summary>
        /// Get foreground process
        /// </summary>
        private void GetForegroundWindow()
        {
            var hwnd = Win32Api.GetForegroundWindow();
            if (hwnd != IntPtr.Zero)
            {
                // A new foreground window clears the list so the average never mixes timestamps
                // from two windows.
                if (foregroundWindow != hwnd)
                {
                    lock (framerateTimes)
                    {
                        framerateTimes.Clear();
                    }
                    foregroundWindow = hwnd;
                }
                var handle = Win32Api.GetProcessHandleFromHwnd(hwnd);
                if (handle != IntPtr.Zero)
                {
                    //get pid
                    var pid = Win32Api.GetProcessId(handle);
                    // The handle is only needed for the id and is closed straight after.
                    Win32Api.CloseHandle(handle);

                    var process = Process.GetProcessById(pid);
                    if (process != null)
                    {
                        if (curProcess != null)
                        {
                            // The previous Process object is closed before being replaced,
                            // releasing its resources.
                            curProcess.Close();
                        }
                        curProcess = process;
                        return;
                    }
                }
            }

            // Reached with no foreground window or no process handle; resetting the window means
            // the next window counts as a change and clears the list.
            curProcess = null;
            foregroundWindow = IntPtr.Zero;
        }

        public void Dispose()
        {
            StopCaptureService();
        }

        private void TryKillPresentMon()
        {
            //kill persentmon
            try
            {
                // The using disposes the Process object without waiting for the terminate command
                // to finish.
                using (Process.Start(
                new ProcessStartInfo()
                {
                    //terminate cmd
                    FileName = PresentMonFileName,
                    Arguments = "-session_name torveNex_PresentMon -terminate_existing",
                    UseShellExecute = false,
                    //no new seperate window
                    CreateNoWindow = true,
                    Verb = "runas"
                }))
                {
                }
                //close old process
                var preProcess = Process.GetProcessesByName("torveNex.PresentMon");
                // The directory of the running program limits which capture processes get killed
                // below.
                var curDir = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
                foreach (var item in preProcess)
                {
                    using (item)
                    {
                        // Only copies whose executable path contains this program's directory are
                        // killed; others with the same name are left running.
                        if (item.MainModule != null && item.MainModule.FileName.Contains(curDir))
                        {
                            item.Kill();
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
