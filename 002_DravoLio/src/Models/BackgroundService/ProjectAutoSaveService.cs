/*
 * Eagerly created singleton. Its DispatcherTimer ticks every 60 seconds and runs a single
 * registered callback on a thread-pool thread. Only the first registration is accepted, ticks with
 * no callback do nothing, and ticking continues until StopTimeTick.
 */
using DravoLio.Managers;
using NLog;
using System;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace DravoLio.Models.BackgroundService
{
    public class ProjectAutoSaveService
    {
        public delegate void TimerTickDelegate();
        private TimerTickDelegate _timerTickDelegate;

        private static ProjectAutoSaveService instance = new ProjectAutoSaveService();
        /// <summary>
        /// The timer is bound to the dispatcher of the thread that first touches this class, so
        /// that thread must run a dispatcher for ticks to fire.
        /// </summary>
        DispatcherTimer timer;

        private ProjectAutoSaveService()
        {
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(60);
            timer.Tick += this.Timer_Tick;
            timer.Start();
        }
        private void Timer_Tick(object sender, EventArgs e)
        {
            if (_timerTickDelegate != null)
            {
                // Runs the callback off the UI thread. Ticks do not wait for earlier runs, so a
                // slow callback can overlap the next one.
                Task.Run(() =>
                {
                    _timerTickDelegate();
                });
            }
        }
        public static ProjectAutoSaveService GetInstance()
        {
            return instance;
        }
        public bool RegistTimerTickDelegate(TimerTickDelegate timerTickDelegate)
        {
            if (_timerTickDelegate == null)
            {
                _timerTickDelegate = timerTickDelegate;
                return true;
            }
            return false;
        }
        public void StopTimeTick()
        {
            timer.Stop();
        }
    }
}
