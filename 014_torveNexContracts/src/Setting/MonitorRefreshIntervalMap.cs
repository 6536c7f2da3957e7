/*
 * Turns a refresh mode number and a user interval into an interval value with a floor of 1000.
 * Defined preset modes read their value from a fixed table. The user-defined mode uses the given
 * interval only when it exceeds the floor, and undefined mode numbers fall back to the floor.
 */
using System;
using System.Collections.Generic;

namespace torveNex.Contracts.Setting
{
    public class MonitorRefreshIntervalMap
    {
        
        public const int MONITOR_MIN_INTERVAL = 1000;
        static readonly Dictionary<EnumMonitorRefresh, int> _map = new Dictionary<EnumMonitorRefresh, int>()
        {
            {EnumMonitorRefresh.HighPerformance , 1000},
            {EnumMonitorRefresh.Normal , 2000},
            {EnumMonitorRefresh.PowerSaving , 3000 },
            {EnumMonitorRefresh.UserDefined , 1000}
        };

        public static int GetMonitorRefreshInterval(int enumMonitorRefresh, int interval)
        {
            // For example, user-defined with 500 returns 1000 and with 2500 returns 2500, while an
            // undefined number such as 99 returns 1000.
            if (Enum.IsDefined(typeof(EnumMonitorRefresh), enumMonitorRefresh))
            {
               
                if (enumMonitorRefresh== (int)EnumMonitorRefresh.UserDefined)
                {
                    if (interval > MONITOR_MIN_INTERVAL)
                        return interval;
                    else
                        return MONITOR_MIN_INTERVAL; 
                    
                }
                else
                    return _map[(EnumMonitorRefresh)enumMonitorRefresh];
            }
            else return MONITOR_MIN_INTERVAL;
        }
    }
}
