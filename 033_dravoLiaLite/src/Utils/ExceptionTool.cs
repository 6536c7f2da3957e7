/*
 * Runs a service call and turns any exception into a log entry and a message box instead of
 * letting it propagate. Timeouts show Normal_MS0004 and every other exception shows Normal_MS0005.
 * Afterwards the generic version returns default(T) and the action version returns false.
 */
using dravoLia.Lite.ViewModels.MessageBox;
using System;
using System.Windows;
using Stylet;
using Castle.Core.Logging;

namespace dravoLia.Lite.Utils
{
    public static class ExceptionTool
    {
        /// <summary>
        /// 方法执行
        /// </summary>
        /// <typeparam name="T">返回类型</typeparam>
        /// <param name="func">执行方法，如：()=> WebApi.ProfileLightingEffectItemDao.Save(data)</param>
        public static T ServiceFuncExcute<T>(IWindowManager windowManager, ILogger logger, Func<T> func)
        {
            try
            {
                // On failure the caller gets default(T), which is null for reference types and 0
                // or false for value types. That result cannot be told apart from a call that
                // returned the same value.
                return func();
            }
            catch (TimeoutException ex)
            {
                // The TimeoutException handler must stay ahead of the general one, which would
                // otherwise also catch timeouts.
                logger.Error(ex.ToString());
                WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Normal_MS0004);
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
                WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Normal_MS0005);
            }

            return default(T);
        }
        /// <summary>
        /// 方法执行
        /// </summary>
        /// <param name="action">执行方法，如：(()=> WebApi.ProfileLightingEffectItemDao.Save(data))</param>
        public static bool ServiceFuncExcute(IWindowManager windowManager, ILogger logger, Action action)
        {
            try
            {
                action();
                // True only once the action has returned without throwing.
                return true;
            }
            catch (TimeoutException ex)
            {
                logger.Error(ex.ToString());
                WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Normal_MS0004);
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
                WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Normal_MS0005);
            }

            return false;
        }
    }
}
