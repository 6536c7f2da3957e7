/*
 * Runs a service call and turns any exception into a logged error plus a message box, so callers
 * get a default value or false instead of a throw. Timeouts show one message (Normal_MS0004) and
 * every other exception shows another (Normal_MS0005).
 */
using Castle.Core.Logging;
using evreNia;
using torveNex.App.ViewModels;
using Stylet;
using System;
using System.Windows;

namespace torveNex.App
{
    public static class ExceptionTool
    {
        /// <summary>
        /// On failure it returns default(T), which is null or zero, so a caller cannot tell a
        /// failure apart from a call that really returned that value.
        /// </summary>
        public static T ServiceFuncExcute<T>(IWindowManager windowManager,ILogger logger, Func<T> func)
        {
            try
            {
                return func.Invoke();
            }
            catch (TimeoutException ex)
            {
                logger.Error(ex.ToString());
                windowManager.ShowMessageBoxEx(Language.Normal_MS0004);
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
                windowManager.ShowMessageBoxEx(Language.Normal_MS0005);
            }
            return default(T);
        }

        /// <summary>
        /// Returns true only when the action finishes without throwing.
        /// </summary>
        public static bool ServiceFuncExcute(IWindowManager windowManager, ILogger logger, Action action)
        {
            try
            {
                action.Invoke();
                return true;
            }
            catch (TimeoutException ex)
            {
                logger.Error(ex.ToString());
                windowManager.ShowMessageBoxEx(Language.Normal_MS0004);
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
                windowManager.ShowMessageBoxEx(Language.Normal_MS0005);
            }
            return false;
        }
    }
}
