/*
 * Collects hardware snapshots in memory and writes them to the database in batches from a
 * background thread. GetComputerDispose hands out one shared instance, and Load starts recording.
 * The worker thread subscribes to the monitor's observable. Each snapshot is reduced to a
 * ComputerDataInfo and queued, and every five minutes the queue is inserted and cleared. Dispose
 * stops the loop, writes whatever is still queued and drops the subscription, so Load first calls
 * it to end any earlier run.
 */
using torveNex.Contracts.Hardware;
using torveNex.DB.Model;
using torveNex.DB.SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading;

namespace torveNex.DB
{
    public class ComputerDispose :  IDisposable
    {
        /// <summary>
        /// The shared instance returned by GetComputerDispose.
        /// </summary>
        private static  ComputerDispose computerDispose;
        private IHardwareMonitor hardwareMonitor;

        /// <summary>
        /// Only the monitor passed on the first call is kept; later arguments are ignored once the
        /// instance exists.
        /// </summary>
        public static  ComputerDispose GetComputerDispose(IHardwareMonitor hardwareMonitor)
        {
            if (computerDispose == null)
            {
                computerDispose = new ComputerDispose(hardwareMonitor);
            }
            return computerDispose;
        }
        private Thread th_ComputerData;
        /// <summary>
        /// Written by the subscription callback and drained by AddComputerData, so every access
        /// locks on the queue itself.
        /// </summary>
        private Queue<ComputerDataInfo> ComputerDataInfos = new Queue<ComputerDataInfo>();
        private bool IsRecordRunning;
        private IDisposable hardwareSubscription;

      
        private ComputerDispose(IHardwareMonitor hardwareMonitor)
        {
            this.hardwareMonitor = hardwareMonitor;
        }
        public void Load()
        {
            // Ends any earlier worker and subscription, and writes their queued data, before the
            // new run begins.
            Dispose();
            IsRecordRunning = true;
            th_ComputerData = new Thread(RecordComputerData);
            th_ComputerData.Start();
        }
        void LoadData()
        {
            // Each call adds a subscription; Dispose releases it before a reload adds another.
            hardwareSubscription = hardwareMonitor.HardwareInfoObservable.Subscribe((HardwareInfo hardwareEntries) =>
            {
                var info = new ComputerDataInfo();
                info.CreateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                if (hardwareEntries.CPULoadInfo != null)
                {
                    info.CPU = Math.Round(hardwareEntries.CPULoadInfo.Load, 2);
                    info.CPUTem = Math.Round(hardwareEntries.CPULoadInfo.CoreTemp, 2);
                }
                // Only the first GPU is recorded; for example, a Used of 2048 becomes a GPUMemory
                // of 2.
                if (hardwareEntries.GPULoadInfo != null && hardwareEntries.GPULoadInfo.Count > 0)
                {
                    info.GPU = Math.Round(hardwareEntries.GPULoadInfo.First().Load, 2);
                    info.GPUTem = Math.Round(hardwareEntries.GPULoadInfo.First().CoreTemp, 2);
                    info.GPUMemory = Math.Round(Convert.ToDouble(hardwareEntries.GPULoadInfo.First().Used) / 1024, 2);
                }
                if (hardwareEntries.DRAMLoadInfo != null)
                {
                    info.RAM = Math.Round(hardwareEntries.DRAMLoadInfo.UsedMemory / 1024, 2);
                }
                lock (ComputerDataInfos)
                {
                    ComputerDataInfos.Enqueue(info);
                }

            });
        }
        public void RecordComputerData()
        {
            LoadData();

            // The thread check lets an older worker exit on its next pass once Load or Dispose has
            // replaced or cleared th_ComputerData.
            while (IsRecordRunning && th_ComputerData == Thread.CurrentThread)
            {
                try
                {
                    // If the insert throws, Clear is skipped and the rows stay queued for the next
                    // pass.
                    AddComputerData();
                    System.Diagnostics.Trace.WriteLine("正在记录电脑数据");
                    Thread.Sleep(5 * 60 * 1000);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex);
                    Thread.Sleep(5 * 60 * 1000);
                }
            }
        }
        void AddComputerData()
        {
            lock (ComputerDataInfos)
            {
                // An empty queue causes no insert call.
                if (ComputerDataInfos.Count > 0)
                {
                    FreeSqlContext.Inserts(ComputerDataInfos.ToList());
                    ComputerDataInfos.Clear();
                }
            }

        }
        public void Dispose()
        {
            if (th_ComputerData != null)
            {
                IsRecordRunning = false;
                // Waits at most one second, so a worker sleeping between batches may still be
                // alive; it leaves the loop when it wakes.
                th_ComputerData.Join(1000);
                th_ComputerData = null;
                try
                {
                    // Final write of the rows queued since the last batch, so stopping does not
                    // drop them.
                    AddComputerData();
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex);
                }
            }
            if (hardwareSubscription != null)
            {
                hardwareSubscription.Dispose();
                hardwareSubscription = null;
            }


        }
    }
}
