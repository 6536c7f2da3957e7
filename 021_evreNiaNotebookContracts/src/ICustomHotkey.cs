/*
 * Hotkey contracts: a builder keeps async handlers per key string and runs them for a key, and a
 * custom hotkey adds handlers per OSD type.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace evreNia.Notebook.Contracts
{
    public interface IHotkeyBuilder
    {
        Task ExecuteAsync(string key, HotkeyContext ctx);
        /// <summary>
        /// Each key maps to a list of handlers, and each handler receives the context.
        /// </summary>
        Dictionary<string, List<Func<HotkeyContext, Task>>> HotkeyPipeline { get; }
    }

    /// <summary>
    /// 个性化快捷键
    /// </summary>
    public interface ICustomHotkey
    {
        IOSDControl OSDControl { get; }
        void AddCustomHotkey(IHotkeyBuilder builder, Dictionary<EnumOSDType, List<Func<HotkeyContext, Task>>> customHotkey);
    }
}
