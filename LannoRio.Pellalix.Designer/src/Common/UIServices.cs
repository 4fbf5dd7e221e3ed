/*
 * Shows a wait cursor during a burst of UI work. SetBusyState sets a global cursor override and
 * starts a zero-interval dispatcher timer at ApplicationIdle priority. Its first tick clears the
 * override once higher-priority dispatcher work is done. The static IsBusy flag makes repeated
 * calls while busy do nothing.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace LannoRio.Pellalix.Designer.Common
{
    public static class UIServices
    {

        private static bool IsBusy;

        public static void SetBusyState()
        {
            SetBusyState(true);
        }

        private static void SetBusyState(bool busy)
        {
            if (busy != IsBusy)
            {
                IsBusy = busy;
                Mouse.OverrideCursor = busy ? Cursors.Wait : null;

                if (IsBusy)
                {
                    // This DispatcherTimer constructor starts the timer right away. No reference
                    // to it is kept because the tick handler receives it as sender.
                    new DispatcherTimer(TimeSpan.FromSeconds(0), DispatcherPriority.ApplicationIdle, dispatcherTimer_Tick, Application.Current.Dispatcher);
                }
            }
        }

        private static void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer timer = sender as DispatcherTimer;
            if (timer != null)
            {
                SetBusyState(false);
                // Stopped after the first tick, so each busy period produces exactly one reset.
                timer.Stop();
            }
        }

    }
}
