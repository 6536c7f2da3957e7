/*
 * Runs an action synchronously on the UI thread for a given element, invoking it directly when the
 * caller is already on that element's dispatcher thread.
 */
using Stylet;
using System;
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.Utils
{
    public static class EventAggregatorTool
    {
        
        public static void EventFuncExcute(UIElement uIElement,Action ExecuteAction) 
        {
            // A null element means the action is never run.
            if (uIElement == null)
            {
                
                return;
            }
            if (uIElement.Dispatcher.CheckAccess() == false)
            {
                // Stylet's Execute blocks until the action has finished.
                Execute.OnUIThreadSync(()=>
                {
                   ExecuteAction.Invoke();
                });
            }
            else
            {
                ExecuteAction.Invoke();
            }
        }
        
    }
}
