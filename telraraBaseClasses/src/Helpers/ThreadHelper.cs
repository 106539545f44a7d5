/*
 * Helpers for work that has to run on the WPF application's dispatcher thread.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace telrara.Helpers
{
    public static class ThreadHelper
    {
        public static void DoEvents()
        {
            // A synchronous call to an empty delegate at Input priority lets queued work of higher
            // priority, such as rendering, run first.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Input, new Action(delegate { }));
        }

        public static bool IsMainThread()
        {
            return Application.Current.Dispatcher.Thread.ManagedThreadId == Thread.CurrentThread.ManagedThreadId;
        }

        public static void RunInMainThreadWait(Action action)
        {
            if (IsMainThread())
            {
                action();
                return;
            }

            // Blocks the worker thread until the action has finished on the main thread.
            Application.Current.Dispatcher.BeginInvoke(action).Wait();
        }
    }
}
