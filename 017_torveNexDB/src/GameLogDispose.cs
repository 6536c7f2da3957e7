/*
 * Records one performance session per detected game and reads stored sessions back for display.
 * StartRecord hands a game list and CallBackFunc to the evreNiaTool process monitor. On a game
 * start, CallBackFunc inserts a GameInfo row and starts a thread that subscribes to the framerate
 * and hardware streams, queues one sample per hardware reading and writes the queue to the
 * database about every 30 seconds. On a game exit, the session is checked for length and sample
 * count, then either deleted or summarised into a GameReportInfo that goes to the close callback.
 * GameInfo, FPS and the sample queue are shared between the monitor callback, the observable
 * handlers and the recording thread, so StartRecord must run before any game event arrives.
 */
using FreeSql;
using torveNex.Contracts.Hardware;
using torveNex.Contracts.PresentMon;
using torveNex.DB.Model;
using torveNex.DB.SQLite;
using torveNex.Web.nordeTiaServer.GanePP;
using NLog;
using NLog.Config;
using NLog.Targets;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Text;
using System.Threading;

namespace torveNex.DB
{
    /// <summary>
    /// 游戏监测日志类.
    /// </summary>
    public class GameLogDispose : NordeTiaLogDispose
    {
        /// <summary>
        /// 游戏监测日志类构造函数.
        /// </summary>
        public GameLogDispose(

             IPresentMonCaptureService presentMonCaptureService,
        IHardwareMonitor hardwareMonitor,
            Castle.Core.Logging.ILoggerFactory logFactory
            )
        {
            // Held in a field so the delegate registered in StartRecord stays referenced for as
            // long as this object lives.
            callBackFunc = new evreNiaTool.CallBackFunc(CallBackFunc);
            this.hardwareMonitor = hardwareMonitor;
            this.presentMonCaptureService = presentMonCaptureService;
            // Static field initialisers run before this constructor, so GameLogPath is already
            // built when the file target is created.
            GameLog = AddRule(GameLogPath, "GameLog");
            // Runs before any insert, update or query in this class, all of which go through
            // FreeSqlContext.
            FreeSqlContext.Load();
        }

        /// <summary>
        /// 游戏日志导出断开回调委托.
        /// </summary>
        private ColoseGameRecordCallBackFunc? ColoseGameRecord;

        /// <summary>
        /// 监控盒游戏信息回调.
        /// </summary>
        private GameStateInfoCallBackFunc? GameStateInfoCallBackFunc;
        /// <summary>
        /// Created by LoadData on the recording thread, and disposed on game exit and in
        /// StopRecord, so framerate and hardware events stop reaching the handlers between
        /// sessions.
        /// </summary>
        private IDisposable fpsDisposable;
        private IDisposable hwDisposable;
        private IHardwareMonitor hardwareMonitor;
        private IPresentMonCaptureService presentMonCaptureService;
        /// <summary>
        /// 记录日志.
        /// </summary>
        private Logger GameLog;

        /// <summary>
        /// 硬件信息.
        /// </summary>
        private HardwareConfigInfo? HardwareConfigInfo;
        /// <summary>
        /// 记录是否开启.
        /// </summary>
        private bool IsOpen;
        /// <summary>
        /// Written by the monitor callback and StopRecord and polled by the recording thread;
        /// volatile lets the loop in RecordGameData see the change to false without a lock.
        /// </summary>
        private volatile bool IsRecordRunning = false;
        /// <summary>
        /// 日志线程.
        /// </summary>
        private Thread? th_GameData;
        /// <summary>
        /// 游戏基础信息.
        /// </summary>
        private GameInfo? GameInfo;

        /// <summary>
        /// 游戏详细信息.
        /// </summary>
        private GameDetailedInfo? GameDetailedInfo;

        /// <summary>
        /// 线程锁.
        /// </summary>
        private object lockObj = new object();
        /// <summary>
        /// Guards only GameDataInfos: the hardware handler enqueues, while AddGameData and
        /// CallBackFunc drain or clear it from other threads.
        /// </summary>
        private object gameDataInfoLockObj = new object();
        /// <summary>
        /// 监测回调函数.
        /// </summary>
        private evreNiaTool.CallBackFunc callBackFunc;

        /// <summary>
        /// 游戏日志队列.
        /// </summary>
        private Queue<GameDataInfo> GameDataInfos = new Queue<GameDataInfo>();
        /// <summary>
        /// Copied into each new GameInfo when a game starts, so a change made through SetUpload
        /// affects only sessions that start afterwards.
        /// </summary>
        public bool IridescencePlan { get; set; } = true;

        /// <summary>
        /// 更新FPS.
        /// </summary>
        private int FPS = 0;

        /// <summary>
        /// 上传游戏数据.
        /// </summary>
        public void SetUpload(bool IsUpload)
        {
            IridescencePlan = IsUpload;
        }

        /// <summary>
        /// 游戏时长验证时间间隔 单位分钟.
        /// </summary>
        private int TimeInterval = 2;

        /// <summary>
        /// 游戏统计数据最小组数 100.
        /// </summary>
        private int MinGameDataCount = 100;

        /// <summary>
        /// 创建日志文件.
        /// </summary>
        public Logger AddRule(string path, string Name)
        {

            // Without an NLog configuration, no file target or rule is added, and the returned
            // logger has no rule from this method.
            if (NLog.LogManager.Configuration != null)
            {
                var fileTarget = new FileTarget(Name)
                {
                    FileName = path,
                    Layout = "${longdate}|${level:uppercase=true}|${logger}|${message}",
                    CreateDirs = true

                };

                NLog.LogManager.Configuration.AddTarget("file", fileTarget);

                // The rule matches loggers whose name equals Name, at Trace and above, so only
                // GetLogger(Name) loggers write to this file.
                var FileTargetRule = new LoggingRule(Name, LogLevel.Trace, fileTarget);
                NLog.LogManager.Configuration.LoggingRules.Add(FileTargetRule);
                // Already-created loggers keep their old rule set until this call, so a logger
                // obtained earlier would otherwise not write to the new file.
                NLog.LogManager.ReconfigExistingLoggers(); // 关键方法：动态刷新


            }

            return NLog.LogManager.GetLogger(Name);
        }

        /// <summary>
        /// 日志根路径.
        /// </summary>
        private static string DataRootDir = AppDomain.CurrentDomain.BaseDirectory + @"CCData\";

        /// <summary>
        /// 游戏日志路径.
        /// </summary>
        private static string GameLogPath = DataRootDir + @"Logs\GameLog.txt";

        public void LoadData()
        {
            // A game start runs LoadData again on a new thread, so old subscriptions are disposed
            // first; otherwise each sample would be queued once per stacked subscription.
            fpsDisposable?.Dispose();
            hwDisposable?.Dispose();
            fpsDisposable=
            presentMonCaptureService.FramerateInfoObservable
            .Subscribe(x=> 
            { 
                // The latest framerate is kept in FPS and paired with the next hardware reading,
                // so the sample rate follows the hardware stream, not the framerate stream.
                lock (lockObj)
                {
                    if (x != null)
                    {
                        FPS = x.Framerate;
                    }
                }
            });
            // Each hardware reading becomes at most one GameDataInfo row, stamped with the current
            // GameId.
            hwDisposable=
            hardwareMonitor.HardwareInfoObservable
                .Subscribe(hardwareEntries =>
                {
           

                    // A local copy is taken because CallBackFunc sets GameInfo to null on exit
                    // from another thread, and a second read could see null.
                    var currentGameInfo = GameInfo;
                    if (currentGameInfo == null)
                    {
                        return;
                    }
                    
                    // No sample is kept until a non-zero framerate has arrived, for example before
                    // the first framerate event of a session.
                    if (FPS == 0)
                    {
                        return;
                    }
                    // The fixed "yyyy-MM-dd HH:mm:ss" form matches GameInfo.CreateTime, whose
                    // string comparisons in GetGameDetailedInfoToDateTime work as date order.
                    var gameData =
                
                        new GameDataInfo
                        {
                            FPS = FPS,
                            GameId = currentGameInfo.GameId,
                            CreateTime


                           = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                        };

                    if (hardwareEntries.CPULoadInfo != null)
                    {
                        gameData.CPU = Math.Round(hardwareEntries.CPULoadInfo.Load, 2);
                        gameData.CPUTem = Math.Round(hardwareEntries.CPULoadInfo.CoreTemp, 2);
                    }


                    // Only the first GPU in the list is sampled; with no GPU entries, the GPU
                    // fields keep their defaults.
                    if (hardwareEntries.GPULoadInfo != null && hardwareEntries.GPULoadInfo.Count > 0)
                    {
                        gameData.GPU = Math.Round(hardwareEntries.GPULoadInfo.First().Load, 2);
                        gameData.GPUTem = Math.Round(hardwareEntries.GPULoadInfo.First().CoreTemp, 2);
                        // Used is divided by 1024 and rounded to two places, for example 6144
                        // becomes 6.0.
                        gameData.GPUMemory = Math.Round(Convert.ToDouble(hardwareEntries.GPULoadInfo.First().Used) / 1024, 2);
                    }



                    if (hardwareEntries.DRAMLoadInfo != null)
                    {
                        // UsedMemory is scaled the same way, for example 16384 becomes 16.0.
                        gameData.RAM = Math.Round(hardwareEntries.DRAMLoadInfo.UsedMemory / 1024d, 2);
                    }
                    lock (gameDataInfoLockObj)
                    {
                        GameDataInfos.Enqueue(gameData);
                    }
                });
        }
       
        /// <summary>
        /// 开启游戏数据日志.
        /// </summary>
        /// <param name="HardwareConfigInfo">电脑硬件信息.</param>
        /// <param name="ColoseGameRecord">监测线程断开监测回调.</param>
        public void StartRecord(HardwareConfigInfo HardwareConfigInfo, ColoseGameRecordCallBackFunc ColoseGameRecord, GameStateInfoCallBackFunc GameStateInfoCallBackFunc, List<GameDto>? GameGatherList)
        {
            // A second StartRecord is ignored until StopRecord clears IsOpen, so the callback is
            // not registered twice.
            if (IsOpen)
            {
                return;
            }

            this.HardwareConfigInfo = HardwareConfigInfo;
            this.ColoseGameRecord = ColoseGameRecord;
            this.GameStateInfoCallBackFunc = GameStateInfoCallBackFunc;



   

          
            evreNiaTool.ProcessDataList GameList;


            if (GameGatherList != null)
            {

                // ListLength is set to the entry count, and each entry below carries its string
                // lengths next to its strings.
                GameList = new evreNiaTool.ProcessDataList(GameGatherList.Count);

                GameList.ListLength = GameGatherList.Count;
                int i = 0;
                foreach (var gamedto in GameGatherList)
                {
                    var GameName = gamedto.GameNameEn;
                    var WindowName = gamedto.WindowName;
                    var ProcessName = gamedto.GameProcess;

                    GameList.List[i].GameName = GameName;
                    GameList.List[i].GameNameLength = GameName.Length;

                    GameList.List[i].WindowName = WindowName;
                    GameList.List[i].WindowNameLength = WindowName.Length;


                    GameList.List[i].ProcessName = ProcessName;
                    GameList.List[i].ProcessNameLength = ProcessName.Length;
                    i++;


                }
            }
            else
            {
                // A null list still starts monitoring, with zero entries.
                GameList = new evreNiaTool.ProcessDataList(0);
                GameList.ListLength = 0;
            }


            // The callback is registered before monitoring starts, so an event raised right after
            // the start already has a handler.
            evreNiaTool.RegisterCallBack_ProcessMonitoring(callBackFunc);
            evreNiaTool.ProcessDataList2 GameList2 = new evreNiaTool.ProcessDataList2(GameList);
            // If the start fails, IsOpen stays false, so a later StartRecord can try again.
            IsOpen = evreNiaTool.StarProcessMonitoring(GameList2);

            if (IsOpen)
            {
                GameLog.Trace("日志打开成功");
            }
            else
            {
                GameLog.Trace("日志打开失败");
            }
        }

        /// <summary>
        /// 关闭游戏数据日志.
        /// </summary>
        public void StopRecord()
        {
            // The flags are cleared before monitoring stops, so the recording loop begins to exit
            // while the rest of the shutdown runs.
            IsOpen = false;
            IsRecordRunning = false;
            evreNiaTool.StopProcessMonitoring();
            fpsDisposable?.Dispose();
            hwDisposable?.Dispose();
            fpsDisposable=null; 
            hwDisposable=null;
            if (th_GameData != null)
            {
                // Join waits at most one second, so the thread can still be finishing a database
                // write after StopRecord returns.
                th_GameData.Join(1000);
                th_GameData = null;
            }
            GameLog.Trace("游戏侦测关闭成功");
        }

        /// <summary>
        /// 游戏监测线程回调函数.
        /// </summary>
        /// <param name="arg">true为游戏启动，false为游戏退出.</param>
        /// <param name="name">启动的游戏名.</param>
        /// <param name="process_name">进程程序名.</param>
        public int CallBackFunc(bool arg, StringBuilder name, StringBuilder process_name)
        {
            if (arg)
            {
                GameLog.Trace("已检测到游戏：" + name);

                // A start that arrives while a session is still recording ends that thread first;
                // the clear on the next line then drops samples not yet written.
                if (th_GameData != null)
                {
                    IsRecordRunning = false;
                    th_GameData.Join(1000);
                    th_GameData = null;
                }




                lock (gameDataInfoLockObj) { GameDataInfos.Clear(); }
                GameInfo = new GameInfo();

                GameInfo.IridescencePlan = IridescencePlan;
                // The name is trimmed and a fixed suffix removed before it is stored.
                GameInfo.GameName = name.ToString().Trim().Replace(" (TM) Client", "");
                GameInfo.GameProcess = process_name.ToString();
                // This new GUID links the GameInfo, HardwareConfigInfo, GameDataInfo and
                // GameReportInfo rows of one session.
                GameInfo.GameId = Guid.NewGuid().ToString();
                GameInfo.CreateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");


                // The HardwareConfigInfo object from StartRecord is reused for each game and gets
                // the new GameId and time here, so StartRecord must have run first.
                HardwareConfigInfo!.GameId = GameInfo.GameId;
                HardwareConfigInfo.CreateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                if (this.GameStateInfoCallBackFunc != null)
                                {
                                    this.GameStateInfoCallBackFunc(new GameStateInfo { StartGame = true });
                                }

                                // Hardware info is stored and the recording thread started only if
                                // the GameInfo insert succeeds; otherwise this session records no
                                // samples.
                                if (FreeSqlContext.Insert(GameInfo))
                {

                    IsRecordRunning = true;
                    FreeSqlContext.Insert(HardwareConfigInfo);
                    th_GameData = new Thread(RecordGameData);
                    th_GameData.Start();
                }
            }
            else
            {
                GameLog.Trace("游戏退出");
                // An exit with no current session skips storage but still sends the close
                // notification and cleans up below.
                if (GameInfo != null)
                {
                    GameInfo.EndTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                    DateTime StartTime = Convert.ToDateTime(GameInfo.CreateTime);

                    // For example, a start at 10:00:00 and an exit at 10:01:30 give 1.5 minutes,
                    // below TimeInterval 2, so the session is deleted.
                    var GameTimeMinutes = (Convert.ToDateTime(GameInfo.EndTime) - StartTime).TotalMinutes;

                    GameLog.Trace("游戏时长为：" + GameTimeMinutes.ToString() + "分钟");
                    if (GameTimeMinutes >= TimeInterval)
                    {
                        GameLog.Trace("游戏时长校验成功");
                        FreeSqlContext.Update(GameInfo);
                        // The thread is stopped first, and one last AddGameData then writes the
                        // samples queued since the last 30-second write, before the count is
                        // checked.
                        if (th_GameData != null)
                        {
                            IsRecordRunning = false;
                            th_GameData.Join(1000);
                            th_GameData = null;
                            AddGameData();
                        }




                        // VerifyGameData deletes the GameInfo row itself when there are too few
                        // samples.
                        if (VerifyGameData())
                        {
                            GameLog.Trace("游戏日志数量校验成功");
                            GameLog.Trace("游戏日志记录成功");


                            var GameReportInfo = CreateGameReport();
                            if (GameReportInfo != null)
                            {
                                GameDetailedInfo = new GameDetailedInfo();

                                GameDetailedInfo.GameInfo = GameInfo;
                                GameDetailedInfo.GameReportInfo = GameReportInfo;
                                GameDetailedInfo.HardwareConfigInfo = HardwareConfigInfo;
                               if (ColoseGameRecord != null)
                               {
                                     ColoseGameRecord(GameDetailedInfo);
                                }
                            }
                        }
                        else
                        {
                            GameLog.Trace("游戏日志数量不足");
                        }
                    }
                    else
                    {
                        GameLog.Trace("游戏时长不足");
                        // Only the GameInfo row is deleted; the queries below start from GameInfo,
                        // so other rows with this GameId are not reached through them.
                        FreeSqlContext.Delete<GameInfo>(g => g.GameId == GameInfo.GameId);
                        if (th_GameData != null)
                        {
                            IsRecordRunning = false;
                            th_GameData.Join(1000);
                            th_GameData = null;
                        }
                    }
                }

                // The close notification is sent for each exit event, whether or not a session was
                // stored.
                if (this.GameStateInfoCallBackFunc != null)
                {
                    this.GameStateInfoCallBackFunc(new GameStateInfo { CloseGame = true });
                }
                fpsDisposable?.Dispose();
                hwDisposable?.Dispose();

                fpsDisposable = null;
                hwDisposable = null;

                // The queue is cleared and GameInfo set to null, so a late hardware event finds no
                // session and queues nothing.
                lock (gameDataInfoLockObj) { GameDataInfos.Clear(); }
              
                GameInfo = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            return 0;
        }
        /// <summary>
        /// 记录游戏数据线程
        /// </summary>
        public void RecordGameData()
        {
            // With no current session, the thread ends without subscribing.
            if (GameInfo == null) return;
            // The subscriptions are made from this thread once per session, and the loop below
            // only writes what their handlers have queued.
            LoadData();
            while (IsRecordRunning)
            {
                AddGameData();
                // Three hundred 100 ms sleeps give about 30 seconds between writes, while a stop
                // request is still seen within about 100 ms.
                for (int i = 0; i < 300; i++)
                {
                    if (!IsRecordRunning) break;
                    Thread.Sleep(100);
                }    
            }

        }

        private void AddGameData()
        {
            List<GameDataInfo> GameDataInfoList = null;

            // The queue is copied and cleared under the lock, and the database write runs outside
            // it, so hardware events can keep queueing during a slow insert.
            lock (gameDataInfoLockObj)
            {
                if (GameDataInfos.Count > 0)
                {
                    GameDataInfoList = GameDataInfos.ToList();
                    GameDataInfos.Clear();
                }
            }

            // 在锁外进行数据库操作
            if (GameDataInfoList != null && GameDataInfoList.Count > 0)
            {
                // The batch is already out of the queue, so if the insert fails these samples are
                // not tried again.
                if (FreeSqlContext.Inserts(GameDataInfoList))
                {
                    GameLog.Trace("数据库写入成功，写入个数：" + GameDataInfoList.Count);
                }
                else
                {
                    GameLog.Trace("数据库写入失败");
                }

                if (GameInfo != null)
                {
                    // EndTime is refreshed after each write, so a session that never gets an exit
                    // event still keeps a recent end time.
                    GameInfo.EndTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    FreeSqlContext.Update(GameInfo);
                }
            }
        }


        /// <summary>
        /// 创建报告数据.
        /// </summary>
        public GameReportInfo? CreateGameReport()
        {
            if (GameInfo == null)
            {
                return null;
            }

            // Returns one row of maximum, minimum and mean for each metric over all samples of the
            // current GameId.
            string sql = $@"
                SELECT 
                    MAX(FPS) as MaxFPS, MIN(FPS) as MinFPS, AVG(FPS) as AvgFPS,
                    MAX(CPU) as MaxCPU, MIN(CPU) as MinCPU, AVG(CPU) as AvgCPU,
                    MAX(CPUTem) as MaxCPUTem, MIN(CPUTem) as MinCPUTem, AVG(CPUTem) as AvgCPUTem,
                    MAX(RAM) as MaxRAM, MIN(RAM) as MinRAM, AVG(RAM) as AvgRAM,
                    MAX(GPU) as MaxGPU, MIN(GPU) as MinGPU, AVG(GPU) as AvgGPU,
                    MAX(GPUTem) as MaxGPUTem, MIN(GPUTem) as MinGPUTem, AVG(GPUTem) as AvgGPUTem,
                    MAX(GPUMemory) as MaxGPUMemory, MIN(GPUMemory) as MinGPUMemory, AVG(GPUMemory) as AvgGPUMemory
                FROM GameDataInfo WHERE GameId = @GameId";

            var dataTable = FreeSqlContext.SelectWhereSqlToDataTable<object>(sql, new { GameId = GameInfo.GameId });


            // Aggregates over zero matching rows give NULL, so a NULL MaxFPS means the session has
            // no stored samples.
            if (dataTable == null || dataTable.Rows.Count == 0 || dataTable.Rows[0]["MaxFPS"] == DBNull.Value)
            {

                GameLog.Trace("界面统计数据为空，生成报告失败");
                return null;

            }

            var GameDataInfo = dataTable.Rows[0];
            GameReportInfo GameReportInfo = new GameReportInfo
            {
                GameId = GameInfo.GameId,
                CreateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                FPSMax = Math.Round(Convert.ToDouble(GameDataInfo["MaxFPS"]), 2),
                FPSMin = Math.Round(Convert.ToDouble(GameDataInfo["MinFPS"]), 2),
                FPSMean = Math.Round(Convert.ToDouble(GameDataInfo["AvgFPS"]), 2),
                CPUMax = Math.Round(Convert.ToDouble(GameDataInfo["MaxCPU"]), 2),
                CPUMin = Math.Round(Convert.ToDouble(GameDataInfo["MinCPU"]), 2),
                CPUMean = Math.Round(Convert.ToDouble(GameDataInfo["AvgCPU"]), 2),
                CPUTemMax = Math.Round(Convert.ToDouble(GameDataInfo["MaxCPUTem"]), 2),
                CPUTemMin = Math.Round(Convert.ToDouble(GameDataInfo["MinCPUTem"]), 2),
                CPUTemMean = Math.Round(Convert.ToDouble(GameDataInfo["AvgCPUTem"]), 2),
                RAMMax = Math.Round(Convert.ToDouble(GameDataInfo["MaxRAM"]), 2),
                RAMMin = Math.Round(Convert.ToDouble(GameDataInfo["MinRAM"]), 2),
                RAMMean = Math.Round(Convert.ToDouble(GameDataInfo["AvgRAM"]), 2),
                GPUMax = Math.Round(Convert.ToDouble(GameDataInfo["MaxGPU"]), 2),
                GPUMin = Math.Round(Convert.ToDouble(GameDataInfo["MinGPU"]), 2),
                GPUMean = Math.Round(Convert.ToDouble(GameDataInfo["AvgGPU"]), 2),
                GPUTemMax = Math.Round(Convert.ToDouble(GameDataInfo["MaxGPUTem"]), 2),
                GPUTemMin = Math.Round(Convert.ToDouble(GameDataInfo["MinGPUTem"]), 2),
                GPUTemMean = Math.Round(Convert.ToDouble(GameDataInfo["AvgGPUTem"]), 2),
                GPUMemoryMax = Math.Round(Convert.ToDouble(GameDataInfo["MaxGPUMemory"]), 2),
                GPUMemoryMin = Math.Round(Convert.ToDouble(GameDataInfo["MinGPUMemory"]), 2),
                GPUMemoryMean = Math.Round(Convert.ToDouble(GameDataInfo["AvgGPUMemory"]), 2)
            };

            // Both percentages guard against a zero divisor; for example, a GPUMemoryMean of 4
            // with a VideoMemory of 8 gives 50.
            GameReportInfo.MemoryFootprint = HardwareConfigInfo!.VideoMemory == 0 ? 0 : Math.Round(GameReportInfo.GPUMemoryMean / HardwareConfigInfo.VideoMemory * 100, 2);
            GameReportInfo.MemoryUsed = HardwareConfigInfo!.TotalMemory == 0 ? 0 : Math.Round(GameReportInfo.RAMMean / HardwareConfigInfo.TotalMemory * 100, 2);


            // The report is returned only if it was saved, so the exit path in CallBackFunc calls
            // ColoseGameRecord only for a stored report.
            if (FreeSqlContext.Insert(GameReportInfo))
            {
                GameLog.Trace("界面数据生成成功");
                return GameReportInfo;
            }
            else
            {
                GameLog.Trace("界面数据持久化失败");
                return null;
            }
        }

        /// <summary>
        /// 获取游戏日期.
        /// </summary>
        public List<DataTimeInfo> GetGameDate()
        {
            // julianday differences are in days, and multiplying by 1440 gives minutes, so 0.0025
            // days is 3.6 minutes, which passes the 2-minute TimeInterval. A day is listed only if
            // one of its sessions also has both a report row and a hardware row.
            string sql = @"
                SELECT DISTINCT strftime('%Y-%m-%d', CreateTime) as DateTime 
                FROM GameInfo g
                WHERE (julianday(EndTime) - julianday(CreateTime)) * 1440 >= @TimeInterval
                AND EXISTS (SELECT 1 FROM GameReportInfo r WHERE r.GameId = g.GameId)
                AND EXISTS (SELECT 1 FROM HardwareConfigInfo h WHERE h.GameId = g.GameId)";

            var GameDate = FreeSqlContext.SelectWhereSqlToDataTable<object>(sql, new { TimeInterval = TimeInterval });
          


            return DataTableToList.DataTableToDataList<DataTimeInfo>(GameDate);
        }

        /// <summary>
        /// 传入时间 验证时间之后游戏完整性.
        /// </summary>
        /// <param name="dateTime">传入时间</param>
        /// <returns>true 存在 false 不存在</returns>
        public bool GameDataCheckToDateTime(DateTime dateTime)
        {
          
            var gameInfo = FreeSqlContext.Select<GameInfo>();
            // Keeps sessions that start between dateTime and one day later, both ends included,
            // and last strictly longer than TimeInterval minutes, unlike the at-least test used
            // elsewhere.
            var TimeIntervalData = gameInfo.Where(g => Convert.ToDateTime(g.CreateTime) >= dateTime && Convert.ToDateTime(g.CreateTime) <= dateTime.AddDays(1) && Convert.ToDateTime(g.EndTime) - Convert.ToDateTime(g.CreateTime) > new TimeSpan(0, TimeInterval, 0)).ToList();

            foreach (var item in TimeIntervalData)
            {
                var GameDetailedInfo = new GameDetailedInfo();

                var GameReportInfoList = FreeSqlContext.Select<GameReportInfo>(g => g.GameId == item.GameId);
                // Returns true at the first session with exactly one report row and exactly one
                // hardware row; zero or duplicate rows do not count.
                if (GameReportInfoList != null && GameReportInfoList.Count == 1)
                {
                    var HardwareConfigInfoList = FreeSqlContext.Select<HardwareConfigInfo>(g => g.GameId == item.GameId);
                    if (HardwareConfigInfoList != null && HardwareConfigInfoList.Count == 1)
                    {
                        return true;
                      

                    }
                }
            }
            return false;
        }

      
        public List<DataTimeInfo> GetGameDate(DateTime dateTime)
        {
            // Uses the same day filter as the parameterless GetGameDate, then trims the list by
            // the given day below.
            string sql = @"
                SELECT DISTINCT strftime('%Y-%m-%d', CreateTime) as DateTime 
                FROM GameInfo g
                WHERE (julianday(EndTime) - julianday(CreateTime)) * 1440 >= @TimeInterval
                AND EXISTS (SELECT 1 FROM GameReportInfo r WHERE r.GameId = g.GameId)
                AND EXISTS (SELECT 1 FROM HardwareConfigInfo h WHERE h.GameId = g.GameId)";

            var GameDate = DataTableToList.DataTableToDataList<DataTimeInfo>(FreeSqlContext.SelectWhereSqlToDataTable<object>(sql, new { TimeInterval = TimeInterval }));
            
            if (GameDate != null && GameDate.Count > 0)
            {
                // Sorted ascending so the index picks below take the earliest later dates.
                GameDate = GameDate.OrderBy(d => d.DateTime).ToList();
                var afterDate = GameDate.Where(d => d.DateTime >= dateTime.Date.AddDays(1)).ToList();

                DateTime maxDate = dateTime.Date; // 默认返回当天

                // For example, with the dates 1, 2, 5, 6, 7 and 9 and a dateTime of 2, afterDate
                // is 5, 6, 7 and 9; four is more than three, so maxDate is 7 and the result is 1,
                // 2, 5, 6 and 7. With no later dates, the list ends at the given day.
                if (afterDate.Count > 0)
                {
                    // 取后3天中最早的一天（第3天），如果不足3天就取最大可用日期
                    maxDate = afterDate.Count > 3 ? afterDate[2].DateTime : afterDate.Last().DateTime;
                }

                return GameDate.Where(d => d.DateTime <= maxDate).ToList();
            }
            
            return new List<DataTimeInfo>();
        }

        /// <summary>
        /// 获取详细游戏数据.
        /// </summary>
        /// <param name="dateTime">时间.</param>
        /// <param name="CallBackFunc">获取数据回调.</param>
        public async void GetGameDetailedInfoToDateTime(DateTime dateTime, GetGameDetailedInfosCallBackFunc? CallBackFunc)
        {
            // An async void method cannot pass exceptions to its caller, so failures are logged
            // here and the callback is not invoked.
            try
            {

                //记录数据
                List<GameDetailedInfo> GameDetailedInfos = new List<GameDetailedInfo>();
                // The bounds are strings in the stored format, so ordinal comparison of CreateTime
                // works as a date range from midnight to the next midnight.
                string dayStart = dateTime.ToString("yyyy-MM-dd 00:00:00");
                string dayEnd = dateTime.AddDays(1).ToString("yyyy-MM-dd 00:00:00");

                var gameInfoList = FreeSqlContext.Select<GameInfo>()
                    .Where(g => g.CreateTime.CompareTo(dayStart) >= 0 && g.CreateTime.CompareTo(dayEnd) < 0).ToList();

                gameInfoList = gameInfoList.Where(g =>
                    (Convert.ToDateTime(g.EndTime) - Convert.ToDateTime(g.CreateTime)).TotalMinutes >= TimeInterval
                ).ToList();

                foreach (var item in gameInfoList)
                {
                    var GameDetailedInfo = new GameDetailedInfo();

                    var GameReportInfo = FreeSqlContext.Select<GameReportInfo>(g => g.GameId == item.GameId).FirstOrDefault();
                    var HardwareConfigInfo = FreeSqlContext.Select<HardwareConfigInfo>(g => g.GameId == item.GameId).FirstOrDefault();

                    if (GameReportInfo != null && HardwareConfigInfo != null)
                    {
                        // The hh, mm and ss fields of the duration are formatted; the days part of
                        // the TimeSpan is not included.
                        item.DateTime = string.Format("{0:hh\\:mm\\:ss}", Convert.ToDateTime(item.EndTime) - Convert.ToDateTime(item.CreateTime));

                        long GameDataInfoCount = FreeSqlContext.GetCount<GameDataInfo>(g => g.GameId == item.GameId);
                        List<GameDataInfo>? GameDataInfos = null;
                        // Above 1000 samples the set is thinned: 2500 samples give a multiple of
                        // 3, keeping ids divisible by 3 (about 833 rows), plus each row whose FPS
                        // equals the report's maximum or minimum.
                        if (GameDataInfoCount > 1000)
                        {
                            int multiple = (int)Math.Ceiling(GameDataInfoCount / 1000.0);
                            GameDataInfos = await FreeSqlContext.TaskSelect<GameDataInfo>(g => g.GameId == item.GameId && (g.GameDataId % multiple == 0 || g.FPS == GameReportInfo.FPSMax || g.FPS == GameReportInfo.FPSMin));
                        }
                        else
                        {
                            GameDataInfos = await FreeSqlContext.TaskSelect<GameDataInfo>(g => g.GameId == item.GameId);
                        }




                        // A session with a report but no loadable samples is left out of the
                        // result.
                        if (GameDataInfos == null || GameDataInfos.Count == 0)
                        {

                            continue;
                        }


                        GameDetailedInfo.GameDataInfos = GameDataInfos;
                        GameDetailedInfo.GameReportInfo = GameReportInfo;
                        GameDetailedInfo.HardwareConfigInfo = HardwareConfigInfo;
                        GameDetailedInfo.GameInfo = item;


                        // The percentages are recomputed from the stored report and hardware
                        // values, and skipped when a divisor is not above zero.
                        if (HardwareConfigInfo.VideoMemory > 0)
                        {
                            GameReportInfo.MemoryFootprint = Math.Round(GameReportInfo.GPUMemoryMean / HardwareConfigInfo!.VideoMemory * 100, 2);
                        }
                        if (HardwareConfigInfo.TotalMemory > 0)
                        {
                            GameReportInfo.MemoryUsed = Math.Round(GameReportInfo.RAMMean / HardwareConfigInfo!.TotalMemory * 100, 2);
                        }



                        // LowFPS is the mean of the lowest 1% of the loaded samples, at least one;
                        // 500 samples give the 5 lowest, and 50 give 1. After thinning, it uses
                        // the thinned set.
                        if (GameDataInfos.Count > 10)
                        {
                            var list = GameDataInfos.OrderBy(n => n.FPS).ToList();
                            int count = Math.Max(1, (int)(GameDataInfos.Count * 0.01));
                            var LowFPSList = list.Take(count).ToList();
                            GameReportInfo.LowFPS = (int)LowFPSList.Average(f => f.FPS);
                        }


                        GameDetailedInfos.Add(GameDetailedInfo);
                    }
                }

                // CreateTime strings in the fixed format sort like dates, so the newest session
                // comes first.
                CallBackFunc?.Invoke(GameDetailedInfos.OrderByDescending(G => G.GameInfo.CreateTime).ToList());

            }
            catch (Exception ex)
            {
                GameLog.Error(ex, "获取详细游戏日志失败");
            }

        }

        /// <summary>
        /// 验证游戏数据.
        /// </summary>
        public bool VerifyGameData()
        {
            if (GameInfo == null) return false;
            long GameDataInfoCount = FreeSqlContext.GetCount<GameDataInfo>(g => g.GameId == GameInfo.GameId);
            GameLog.Trace("游戏数据大小为：" + GameDataInfoCount);

            // The count must be strictly above MinGameDataCount; exactly 100 samples fail the
            // check.
            if (GameDataInfoCount > MinGameDataCount)
            {

                return true;
            }
            else
            {
                // Deleting the GameInfo row drops the session from the date and detail queries
                // above.
                FreeSqlContext.Delete<GameInfo>(g => g.GameId == GameInfo.GameId);
                return false;
            }

        }
    }
}
