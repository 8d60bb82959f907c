using System;
using System.Windows;
using System.Windows.Threading;

namespace SelfUI.View
{
    /// <summary>
    /// Closes a popup by itself after some seconds, as a kiosk may have no one to press it.
    /// </summary>
    public static class PopupTimer
    {
        public static void CloseAfter(Window window, int seconds)
        {
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(seconds) };
            timer.Tick += (s, e) => window.Close();
            window.Closed += (s, e) => timer.Stop();
            timer.Start();
        }
    }
}
