/*
 * Runs work items on BackgroundWorker threads, then runs each item's follow-up in the completion
 * handler, which BackgroundWorker raises on the synchronization context captured at start. Tasks
 * launched directly start at once with no limit. Queued tasks wait in a FIFO and start one per
 * TryDequeue call whenever the friend limits of the head task and all running queued tasks allow.
 * Each completion frees its slot and calls TryDequeue again, so the queue drains as tasks finish.
 * The three collections are shared statics without locking, and Changed fires whenever a task
 * starts or finishes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Obviria.Core.Data;

namespace Obviria.Core
{
    public static class SuperTasker
    {
        public delegate void ChangedEventHandler();

        public static event ChangedEventHandler Changed;

        private static Queue<SuperTask> PendingQueuedSuperTasks = new Queue<SuperTask>();

        private static List<SuperTask> WorkingQueuedSuperTasks = new List<SuperTask>();
        private static List<SuperTask> WorkingSuperTasks = new List<SuperTask>();

        private static int _NumberOfParallalSuperTasks = 2;

        public static int NumberOfParallalSuperTasks { get { return _NumberOfParallalSuperTasks; } set { _NumberOfParallalSuperTasks = value; } }

        /// <summary>
        /// Names of running tasks, queued-path ones first and direct ones after; a new list is
        /// built on each read.
        /// </summary>
        public static List<string> WorkingTasks
        {
            get
            {
                var lst = new List<string>();
                foreach (var s in WorkingQueuedSuperTasks)
                {
                    lst.Add(s.Name);
                }
                foreach (var s in WorkingSuperTasks)
                {
                    lst.Add(s.Name);
                }
                return lst;
            }
        }

        public static List<string> QueuedTasks
        {
            get
            {
                var lst = new List<string>();
                foreach (var s in PendingQueuedSuperTasks)
                {
                    lst.Add(s.Name);
                }
                return lst;
            }
        }

        /// <summary>
        /// With inQueue true the task goes through the throttled queue. With false it bypasses the
        /// queue and starts immediately, and such tasks never count against friend limits.
        /// </summary>
        public static void LaunchSuperTask(SuperTask superTask, bool inQueue)
        {
            if (inQueue)
            {
                PendingQueuedSuperTasks.Enqueue(superTask);
                TryDequeue();
                return;
            }

            WorkingSuperTasks.Add(superTask);

            if (Changed != null) Changed();

            var bg = new BackgroundWorker();
            bg.DoWork += ( (object sender, DoWorkEventArgs e) =>
             {
                 // An exception here, including one from a null ThreadedTask, is captured by
                 // BackgroundWorker and arrives as e.Error.
                 superTask.ThreadedTask();

             });

            bg.RunWorkerCompleted += ((object sender, RunWorkerCompletedEventArgs e) =>
                    {
                        // The follow-up runs before the task leaves the working list, so Changed
                        // listeners still see it as working while the follow-up runs.
                        RunBackToMainThreadTask(superTask, e.Error);

                        WorkingSuperTasks.Remove(superTask);
                        if (Changed != null) Changed();
                        TryDequeue();
                    });

            bg.RunWorkerAsync();
        }

        /// <summary>
        /// Runs the follow-up of a task whose threaded work succeeded; a failure is logged instead.
        /// </summary>
        private static void RunBackToMainThreadTask(SuperTask superTask, Exception error)
        {
            if (error != null)
                Logger.Error("SuperTask '" + superTask.Name + "' failed.", error);
            else if (superTask.BackToMainThreadTask != null)
                superTask.BackToMainThreadTask();
        }

        /// <summary>
        /// Starts at most one pending task per call; it is called after every enqueue and every
        /// queued completion, so the queue advances by at most one start per event.
        /// </summary>
        private static void TryDequeue()
        {
            if (PendingQueuedSuperTasks.Count == 0)
            {
                return;
            }

            var cur = WorkingQueuedSuperTasks.Count + 1; // car s'il y en a moins que 2

            // The limit is the smallest MaximumNumberOfFriends among the head and all running
            // queued tasks. If the head allows 3 and two running tasks allow 3 and 2, the limit is
            // 2, and cur = 3 keeps the head waiting. With the default of 1 everywhere, queued
            // tasks run one at a time.
            var maxFriends = PendingQueuedSuperTasks.Peek().MaximumNumberOfFriends;
            foreach (var t in WorkingQueuedSuperTasks)
            {
                maxFriends = Math.Min(maxFriends, t.MaximumNumberOfFriends);
            }
            if (cur > maxFriends)
            {
                return;
            }

            var st = PendingQueuedSuperTasks.Dequeue();
            WorkingQueuedSuperTasks.Add(st);

            if (Changed != null) Changed();

            var bg = new BackgroundWorker();
            bg.DoWork += ((object sender, DoWorkEventArgs e) =>
                {
                    st.ThreadedTask();

                });

            bg.RunWorkerCompleted += ((object sender, RunWorkerCompletedEventArgs e) =>
                    {
                        RunBackToMainThreadTask(st, e.Error);

                        WorkingQueuedSuperTasks.Remove(st);

                        if (Changed != null) Changed();
                        // Called last so the slot is already free when the next head is
                        // considered.
                        TryDequeue();
                    });

            bg.RunWorkerAsync();
        }
    }

    /// <summary>
    /// One unit of work: ThreadedTask runs on a worker thread, and BackToMainThreadTask runs
    /// afterwards in the completion handler only if ThreadedTask succeeded.
    /// </summary>
    public class SuperTask
    {
        public Action ThreadedTask;
        public Action BackToMainThreadTask;
        public string Name;
        /// <summary>
        /// How many queued tasks, itself included, may run at the same time while this one runs or
        /// waits at the head of the queue.
        /// </summary>
        public int MaximumNumberOfFriends = 1;

        public SuperTask(string name)
        {
            Name = name;
        }

        public SuperTask(Action threadedAction, Action backToMainThreadTask, string name)
        {
            ThreadedTask = threadedAction;
            BackToMainThreadTask = backToMainThreadTask;
            Name = name;
        }
    }
}
