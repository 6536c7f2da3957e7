/*
 * Samples CPU and memory use of running processes on a background thread. On each pass the worker
 * asks a native library for the current process IDs, adds a ProcessorData for each new ID and
 * drops entries whose ID is no longer listed. Each ProcessorData keeps the CPU time and clock time
 * of its last sample, so every Flush measures the CPU share used since the one before. After a
 * one-second pause the worker flushes every entry and publishes the results as a new list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Runtime.InteropServices;

namespace evreNia.Contracts.ProcessMonitor
{
    /// <summary>
    /// CPU and memory usage data of a single process
    /// </summary>
    public class ProcessorData
    {
        DateTime LastTime = DateTime.Now;      //上次更新的时刻

        public ProcessMonitorData MonitorData;

        /// <summary>
        /// Process ID
        /// </summary>
        public int ID;

        /// <summary>
        /// 进程使用的CPU时间
        /// </summary>
        TimeSpan LastTotalcpuTime;

        /// <summary>
        /// 进程
        /// </summary>
        Process process;

        /// <summary>
        /// Takes the baseline sample that the first Flush subtracts from. Any exception while
        /// reading the process is swallowed, and the fields set before it keep their values.
        /// </summary>
        public ProcessorData(Process process_)
        {
            process = process_;
            try
            {
                this.MonitorData.ProcessName = process.ProcessName;
                ID = process.Id;
                // Working set in bytes, divided twice by 1024 with integer division, so the result
                // is whole megabytes rounded down: 1,572,864 bytes gives 1.
                this.MonitorData.memoryUsage = process.WorkingSet64 / 1024 / 1024;
                LastTotalcpuTime = process.TotalProcessorTime;
                LastTime = DateTime.Now;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Returns false when there is no process or when reading it throws. In the second case,
        /// fields assigned before the exception keep their new values.
        /// </summary>
        public bool Flush()
        {
            if (process == null)
            {
                return false;
            }
            try
            {
                this.MonitorData.ProcessName = process.ProcessName;
                this.MonitorData.memoryUsage = process.WorkingSet64 / 1024 / 1024;
                double totalSec = (process.TotalProcessorTime.TotalMilliseconds - LastTotalcpuTime.TotalMilliseconds);  //上次后的总的CPU时间
                LastTotalcpuTime = process.TotalProcessorTime;
                TimeSpan timeSpan = DateTime.Now - LastTime;
                LastTime = DateTime.Now;
                // CPU share as a percent of the whole machine: CPU milliseconds over elapsed
                // milliseconds, times 100, divided by the core count. For example, 500 ms of CPU
                // over 1000 ms on 4 cores gives 500 / 1000 * 100 / 4 = 12.5.
                MonitorData.cpuTime = (totalSec / timeSpan.TotalMilliseconds * 100 / Environment.ProcessorCount);
            }
            catch
            {
                return false;
            }
            return true; //刷新数据
        }
    }


    /// <summary>
    /// Monitors CPU and memory usage of running processes
    /// </summary>
    public class evreNia_Tool_ProcessMonitor
    {
        public const string DllPath = @".\evreNia\evreNia.Tool.ProcessMonitor.dll";
        /// <summary>
        /// Null while no worker runs, so a second Start while one is running does nothing.
        /// </summary>
        Thread WorkThread;
        /// <summary>
        /// Readonly of Monitor's Process Data List
        /// </summary>
        public List<ProcessMonitorData> ProcessMonitorDataList = new List<ProcessMonitorData>();

        /// <summary>
        /// CPP_Dll
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        static extern int GetNewProcessList();

        /// <summary>
        /// CPP_Dll
        /// </summary>
        /// <param name="index"></param>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        static extern int GetProcessID(int index);

        //Interface
        #region Interface

        /// <summary>
        /// Start Monitor Thread
        /// </summary>
        public void Start()
        {
            if (WorkThread == null)
            {
                WorkThread = new Thread(work);
                WorkThread.Start();
            }
        }

        /// <summary>
        /// Stop Monitor Thread
        /// </summary>
        public void Stop()
        {
            if (WorkThread != null)
            {
                WorkThread.Abort();
                // Clearing the reference lets a later Start launch a new worker.
                // ProcessorDataList1 is kept, so the tracked entries and their baselines carry
                // over.
                WorkThread = null;
            }
        }

        #endregion


        private void work()
        {
            while (true)
            {
                // Refreshes the native list and returns its length. GetProcessID is then read by
                // index against that list, so this call must come first in each pass.
                int count = GetNewProcessList();
                List<int> LIDL = new List<int>();
                for (int i = 0; i < count; i++)
                {
                    LIDL.Add(GetProcessID(i));
                }

                for (int i = 0; i < LIDL.Count; i++)
                {
                    if (!ProcessorDataList1.ContainsKey(LIDL[i]))
                    {
                        try
                        {
                            // Process.GetProcessById throws ArgumentException when no process has
                            // that ID, for example one that exited after the list was taken. The
                            // ID is then skipped and tried again on the next pass.
                            var data = new ProcessorData(Process.GetProcessById(LIDL[i]));
                            ProcessorDataList1.Add(LIDL[i], data);
                        }
                        catch (ArgumentException)
                        {
                        }
                    }
                }

                // Stale IDs are collected first and removed afterwards, because removing from a
                // Dictionary while it is enumerated with foreach throws InvalidOperationException.
                List<int> newDataList2 = new List<int>();
                foreach (var item in ProcessorDataList1)
                {
                    if (!LIDL.Contains(item.Key))
                    {
                        newDataList2.Add(item.Key);
                    }
                }

                for (int i = 0; i < newDataList2.Count; i++)
                {
                    ProcessorDataList1.Remove(newDataList2[i]);
                }

                // This wait is the sampling interval between the baseline of a new entry, or its
                // previous Flush, and the Flush below.
                System.Threading.Thread.Sleep(1000);

                // The public list is built anew on this thread and then swapped in whole, so a
                // reader on another thread never sees it half built.
                List<ProcessMonitorData> newMonitorDataList = new List<ProcessMonitorData>();
                foreach (var item in ProcessorDataList1)
                {
                    // The result of Flush is not checked, so an entry whose refresh fails still
                    // adds its previous MonitorData.
                    item.Value.Flush();
                    newMonitorDataList.Add(item.Value.MonitorData);
                }
                ProcessMonitorDataList = newMonitorDataList;
            }
        }

        /// <summary>
        /// Tracked processes keyed by process ID, used only by work. Entries persist across passes
        /// so each keeps its CPU baseline.
        /// </summary>
        Dictionary<int, ProcessorData> ProcessorDataList1 = new Dictionary<int, ProcessorData>();

    }
}
