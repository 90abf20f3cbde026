/*
 * Polls task progress once a second and hands one status, message and progress value to a single
 * registered callback. Two sources take turns. Foreground entries are posted by app code through
 * UpdateForgroundProgress, and background progress comes from the ebt helper's XML-RPC
 * "/task-progress" endpoint on Common.EbtPort. A Mutex shared by the tick worker and
 * UpdateForgroundProgress guards the entry list and the source choice. Status -1 means neither
 * source had anything to report.
 */
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Handlers;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace DravoLio.Models.BackgroundService
{
    public class RealtimeProgressService
    {
        /// <summary>
        /// status -1 means no task to report; progress -1 means no numeric progress is known.
        /// </summary>
        public delegate void GetTaskProgressDelegate(int status,string message, int progress);
        private GetTaskProgressDelegate _timerTickDelegate;

        private static RealtimeProgressService instance = new RealtimeProgressService();
        /// <summary>
        /// Names which source a tick tries first; starts as Foreground, the enum default.
        /// </summary>
        private TargetState targetState;
        XmlRpcHandler.ITaskProgressXmlRpcProxy taskProgressXmlRpcProxy = XmlRpcHandler.GetTaskProgressProxy();
        Mutex _mutex;
        private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();
        DispatcherTimer timer;
 
        private List<ForegroundProgress> foregroundPorgressList;

        /// <summary>
        /// Cleared while a tick's worker runs, so timer ticks that arrive meanwhile are skipped
        /// rather than queued.
        /// </summary>
        private bool tickEnd = true;
        private RealtimeProgressService()
        {
            foregroundPorgressList = new List<ForegroundProgress>();
            _mutex = new Mutex();
            // Common.EbtPort is read once, when the singleton is created, so EbtSingleton must
            // have published its port before this class is first used.
            taskProgressXmlRpcProxy.Url = "http://127.0.0.1:" + Common.EbtPort + "/task-progress";
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += this.Timer_Tick;
            timer.Start();
        }
        /// <summary>
        /// Reads the "status", "progress" and "message" keys of the RPC reply. Any failure, such as
        /// an unreachable server, a missing key or a wrong type, becomes status -1 and false. It
        /// also returns false when the server itself reports -1.
        /// </summary>
        private bool GetBackgroundTaskProgress(ref int status,ref int progress,ref string message)
        {
            try
            {
                Hashtable info = taskProgressXmlRpcProxy.GetTaskProgress();
                status = (int)info["status"];
                progress =(int)info["progress"];
                message = (string)info["message"];
            } catch
            {
                status = -1;
                return false;
            }
            if (status == -1)
                return false;
            return true;
        }
        /// <summary>
        /// Round-robin over the entries: the first entry is reported with status 0 and moved to the
        /// end, or dropped if it is complete. With entries A, B, a tick reports A and leaves B, A;
        /// if A was complete it leaves only B.
        /// </summary>
        private bool GetForegroundTaskProgress(ref int status, ref int progress, ref string message)
        {
            if (foregroundPorgressList.Count == 0)
                status = -1;
            else
            {
                ForegroundProgress foregroundProgress = foregroundPorgressList[0];
                status = 0;
                progress = foregroundProgress.Progess;
                message = foregroundProgress.Message;
                foregroundPorgressList.Remove(foregroundProgress);
                if (!foregroundProgress.IsComplete)
                    foregroundPorgressList.Add(foregroundProgress);
            }
            if (status == -1)
                return false;
            return true;
        }
        /// <summary>
        /// When the source tried first has data, the state flips so the other source is tried first
        /// next time. When it is empty and the other source has data, the state stays. When both
        /// are empty, the state flips and status stays -1.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            if (_timerTickDelegate != null && tickEnd)
            {
                Task.Run(() =>
                {
                    _mutex.WaitOne();
                    tickEnd = false;
                    try
                    {
                        int status = 0;
                        int progress = 0;
                        string message = "";
                        switch (targetState)
                        {
                            case TargetState.Foreground:
                                if (GetForegroundTaskProgress(ref status, ref progress, ref message))
                                    targetState = TargetState.Background;
                                else if (!GetBackgroundTaskProgress(ref status, ref progress, ref message))
                                    targetState = TargetState.Background;
                                break;
                            case TargetState.Background:
                                if (GetBackgroundTaskProgress(ref status, ref progress, ref message))
                                    targetState = TargetState.Foreground;
                               else if (!GetForegroundTaskProgress(ref status, ref progress, ref message))
                                    targetState = TargetState.Foreground;
                                break;
                        }
                        // The callback runs on the worker thread and also receives status -1, so
                        // receivers must marshal UI work themselves.
                        _timerTickDelegate(status, message, progress);
                        if (status != -1 && progress == -1)
                            Thread.Sleep(2000); //如果当前正在进度没有更新，单个线程进度变化至少2秒钟
                    } catch(Exception ex)
                    {
                        _logger.Error(ex.Message);
                    };
                    tickEnd = true;
                    _mutex.ReleaseMutex();
                });
            }
        }
        enum TargetState
        {
            Foreground = 0,
            Background = 1,
        }
        /// <summary>
        /// A struct, so the list holds copies, and changing an entry means writing it back into the
        /// list.
        /// </summary>
        struct ForegroundProgress
        {
            public string Key;
            public string Message;
            public int Progess ;
            public bool  IsComplete;
        }
        public static RealtimeProgressService GetInstance()
        {
            return instance;
        }
        public bool RegistTimerTickDelegate(GetTaskProgressDelegate timerTickDelegate)
        {
            if (_timerTickDelegate == null)
            {
                _timerTickDelegate = timerTickDelegate;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Adds or updates the entry for key; a null or empty key is ignored. A completed entry is
        /// dropped the next time the round-robin reaches it, so its final message is reported once.
        /// </summary>
        public void UpdateForgroundProgress(string key,string message,bool isComplete = false, int progress = -1)
        {
            if(String.IsNullOrEmpty(key))
                return;
            _mutex.WaitOne();
            bool found = false;
            for (int i = 0, n = foregroundPorgressList.Count; i < n; i++)
            {
                ForegroundProgress foregroundProgress = foregroundPorgressList[i];
                // Every entry with a matching key is updated, because the loop does not stop at
                // the first match; the modified copy is then written back into the list.
                if (foregroundPorgressList[i].Key == key)
                {
                    foregroundProgress.Message = message;
                    foregroundProgress.IsComplete = isComplete;
                    foregroundProgress.Progess = progress;
                    foregroundPorgressList[i] = foregroundProgress;
                    found = true;
                }
            }
            if (!found)
                foregroundPorgressList.Add(new ForegroundProgress { Key = key, Message = message ,Progess= progress, IsComplete = isComplete});
            _mutex.ReleaseMutex();
        }
        public void StopTimeTick()
        {
            timer.Stop();
        }
    }
}
