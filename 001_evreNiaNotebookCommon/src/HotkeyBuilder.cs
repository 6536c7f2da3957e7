/*
 * Maps hotkey names to ordered lists of async handlers and runs them. The extension methods append
 * to the list for a key and create it on first use. ExecuteAsync awaits the handlers one by one,
 * so each starts only after the previous one completes, and an exception stops the rest. A key
 * with no list does nothing. AddCommonHotkeyActions empties four lists named after
 * EnumHotKeyAction members. It then appends handlers for the lock keys and the touchpad
 * combination, each of which reads the current state, shows an OSD notice and reports the state to
 * NotebookManager.
 */
using evreNia.Notebook.Common.Util;
using evreNia.Notebook.Contracts;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace evreNia.Notebook.Common
{
    public class HotkeyBuilder : IHotkeyBuilder
    {
        public async Task ExecuteAsync(string key, HotkeyContext ctx)
        {
            // Keys are compared with the dictionary's default string comparer, which is ordinal
            // and case-sensitive.
            if (HotkeyPipeline.TryGetValue(key, out var actions))
            {
                foreach (var a in actions)
                {
                    // Adding a handler for this same key while the loop waits here makes the
                    // enumerator throw on its next step; an exception from a handler leaves
                    // ExecuteAsync and skips the remaining handlers.
                    await a(ctx);
                }
            }
        }
        /// <summary>
        /// The property is get-only, but the dictionary itself is mutable, and the extension
        /// methods change it in place.
        /// </summary>
        public Dictionary<string, List<Func<HotkeyContext, Task>>> HotkeyPipeline { get; } = new Dictionary<string, List<Func<HotkeyContext, Task>>>();
    }

    public static class HotKeyBuilderExtension
    {
        /// <summary>
        /// Adding the same delegate twice stores it twice, so it runs twice per press.
        /// </summary>
        public static void AddAsyncAction(
         this IHotkeyBuilder builder,
         string key,
         Func<HotkeyContext, Task> action)
        {
            // 获取或创建 key 对应的 List
            if (!builder.HotkeyPipeline.TryGetValue(key, out var list))
            {
                list = new List<Func<HotkeyContext, Task>>();
                builder.HotkeyPipeline[key] = list;
            }

            // 添加新的 action
            list.Add(action);
        }

        /// <summary>
        /// Same get-or-create step as AddAsyncAction; the list is appended in order, and a null
        /// list makes AddRange throw ArgumentNullException.
        /// </summary>
        public static void AddAsyncActions(
         this IHotkeyBuilder builder,
         string key,
         List<Func<HotkeyContext, Task>> action)
        {
            // 获取或创建 key 对应的 List
            if (!builder.HotkeyPipeline.TryGetValue(key, out var list))
            {
                list = new List<Func<HotkeyContext, Task>>();
                builder.HotkeyPipeline[key] = list;
            }

            // 添加新的 action
            list.AddRange(action);
        }

        /// <summary>
        /// The key stays mapped to an empty list; a key that is not present is ignored.
        /// </summary>
        public static void ClearActions(this IHotkeyBuilder builder,string key)
        {
            if (builder.HotkeyPipeline.ContainsKey(key))
            {
                builder.HotkeyPipeline[key].Clear();
            }
        }

        /// <summary>
        /// 添加通用热键行为：处理 Caps Lock、Num Lock、Scroll Lock 以及触控板快捷键的本地化提示与触发
        /// </summary>
        /// <param name="builder">热键构建器</param>
        public static void AddCommonHotkeyActions(this IHotkeyBuilder builder, IOSDControl osdContol)
        {
            if (osdContol == null) throw new ArgumentNullException(nameof(osdContol));

            // The four keys registered below are not cleared here, so each call appends one more
            // handler to each of them.
            ClearActions(builder, nameof(EnumHotKeyAction.GShift));
            ClearActions(builder, nameof(EnumHotKeyAction.Shortcuts));
            ClearActions(builder, nameof(EnumHotKeyAction.ONPowerSaveBase));
            ClearActions(builder, nameof(EnumHotKeyAction.OffPowerSaveBase));

            // 1. Caps Lock 热键事件及 OSD 提示
            builder.AddAsyncAction("Capital", async ctx =>
            {
                // The state is read when the handler runs; the lambda has no await, so it
                // completes synchronously.
                bool isOn = KeyboardStateHelper.IsCapsLockOn();
                osdContol?.NotifyHotKeyPressed(isOn ? EnumOSDType.CapsLockOn : EnumOSDType.CapsLockOff, NotebookResources.CapsLock);
                NotebookManager.Instance.UpdateCommonHotkeyStatus(EnumCommonHotkeyCapablity.CAPS_Lock_State, isOn);
            });

            // 2. Num Lock 热键事件及 OSD 提示
            builder.AddAsyncAction("NumLock", async ctx =>
            {
                bool isOn = KeyboardStateHelper.IsNumLockOn();
                osdContol?.NotifyHotKeyPressed(isOn ? EnumOSDType.NumLockOn : EnumOSDType.NumLockOff, NotebookResources.NumLock);
                NotebookManager.Instance.UpdateCommonHotkeyStatus(EnumCommonHotkeyCapablity.Number_Lock_State, isOn);
            });

            // 3. Scroll Lock 热键事件及 OSD 提示
            builder.AddAsyncAction("Scroll", async ctx =>
            {
                bool isOn = KeyboardStateHelper.IsScrollLockOn();
                osdContol?.NotifyHotKeyPressed(isOn ? EnumOSDType.ScrollLockOn : EnumOSDType.ScrollLockOff, NotebookResources.ScrollLock);
                NotebookManager.Instance.UpdateCommonHotkeyStatus(EnumCommonHotkeyCapablity.Scroll_Lock, isOn);
            });

            // 4. Touchpad (Control + F24 + LWin) 快捷键事件及 OSD 提示
            builder.AddAsyncAction("Control + F24 + LWin", async ctx =>
            {
                // The touchpad status is read only after 100 ms; because ExecuteAsync awaits each
                // handler, later handlers for this key wait too.
                await Task.Delay(100);
                bool isOn = TouchpadHelper.GetTouchPadStatus();
                osdContol?.NotifyHotKeyPressed(isOn ? EnumOSDType.TouchPadOn : EnumOSDType.TouchPadOff, NotebookResources.Touchpad);
                NotebookManager.Instance.UpdateCommonHotkeyStatus(EnumCommonHotkeyCapablity.Touchpad_status, isOn);
            });
        }

        /// <summary>
        /// 注册自定义热键行为
        /// </summary>
        /// <param name="builder">热键构建器</param>
        /// <param name="key">热键注册名称</param>
        /// <param name="action">触发后执行的异步方法</param>
        public static void AddCustomHotkeyAction(this IHotkeyBuilder builder, string key, Func<HotkeyContext, Task> action)
        {
            // Appends like AddAsyncAction; handlers already registered for the key stay and run
            // first.
            builder.AddAsyncAction(key, action);
        }
    }
}
