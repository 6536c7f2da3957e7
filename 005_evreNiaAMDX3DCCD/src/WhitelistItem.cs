/*
 * Whitelist entry pairing a process name with the local time of creation; both constructors stamp
 * AddedTime with DateTime.Now.
 */
using System;

namespace evreNia.AMDX3DCCD
{
    public class WhitelistItem
    {
        public string ProcessName { get; set; }
        public DateTime AddedTime { get; set; }

        /// <summary>
        /// The parameterless constructor leaves ProcessName null.
        /// </summary>
        public WhitelistItem()
        {
            AddedTime = DateTime.Now;
        }

        public WhitelistItem(string processName)
        {
            ProcessName = processName;
            AddedTime = DateTime.Now;
        }
    }
}
