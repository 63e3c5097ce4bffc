/*
 * Runs work after a delay, either once or repeatedly, driven by UnityWorker calling DoWork every
 * frame. Callers hand in an ITask, a Task subclass or a delegate with up to three arguments, and
 * each becomes a Task held in one shared list guarded by a lock. On each call, DoWork advances
 * every task's timer by Time.deltaTime, runs the tasks whose interval has elapsed, and drops those
 * that report they are finished. Unschedule only flags a task as stopped, and the flagged task
 * leaves the list on the next DoWork.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Utils.Unity
{
    public static class TimedTasks
    {
        /// <summary>
        /// <para>Gets the amount of tasks scheduled.</para>
        /// </summary>
        public static int TaskCount
        {
            // Includes stopped and finished tasks that DoWork has not yet removed.
            get
            {
                lock (tasksSyncObj)
                    return taskList.Count;
            }
        }

        /// <summary>
        /// Shared by every Schedule overload, DoWork and TaskCount, and each of them accesses it
        /// only inside a lock on tasksSyncObj.
        /// </summary>
        private static List<Task> taskList = new List<Task>();
        private static object tasksSyncObj = new object();

        internal static void DoWork()
        {
            // One deltaTime is read for the whole pass, so every task advances by the same amount.
            float deltaTime = Time.deltaTime;
            lock (tasksSyncObj)
            {
                // count is captured before the loop, so a task scheduled from inside a running
                // task's DoWork is appended but first updated on the next call; the lock is
                // re-entrant on the same thread. After a removal, i and count step back so the
                // element shifted into slot i is not skipped.
                for (int count = taskList.Count, i = 0; i < count; i++)
                {
                    if (!taskList[i].Update(deltaTime))
                    {
                        taskList.RemoveAt(i);
                        i--;
                        count--;
                    }
                }
            }
        }
        /// <summary>
        /// <para>Schedule an <see cref="ITask"/> to be executed.</para>
        /// </summary>
        /// <param name="task">Task to schedule.</param>
        /// <returns>New task object that wraps the provided task object that we can use to unschedule it.</returns>
        /// <exception cref="ArgumentNullException">When <paramref name="task"/> is null.</exception>
        public static Task Schedule(ITask task)
        {
            // Each call makes a new TaskContainer with its own timer and stop flag, so scheduling
            // the same ITask twice runs it twice.
            if (task == null)
                throw new ArgumentNullException("task");
            TaskContainer container = new TaskContainer(task);
            Schedule(container);
            return container;
        }
        /// <summary>
        /// <para>Schedule a <see cref="Task"/> to be executed.</para>
        /// </summary>
        /// <param name="task">Task to schedule.</param>
        /// <exception cref="ArgumentNullException">When <paramref name="task"/> is null.</exception>
        public static void Schedule(Task task)
        {
            if (task == null)
                throw new ArgumentNullException("task");

            lock (tasksSyncObj)
            {
                // A task already in the list is not added again. If it was stopped but not yet
                // removed, clearing the flag keeps it running with its timer where it was. A task
                // that was already removed is added back with its old timer, so a finished
                // one-shot task, whose timer was left equal to interval, runs on the next DoWork.
                if (!taskList.Contains(task))
                {
                    task.Stopped = false;
                    taskList.Add(task);
                }
                else if (task.Stopped)
                {
                    task.Stopped = false;
                }
            }
        }
        /// <summary>
        /// A negative interval is raised to 0 by the Task constructor, which makes the action run
        /// on every DoWork.
        /// </summary>
        public static Task Schedule(Action action, bool recurring, float interval)
        {
            if (action == null)
                throw new ArgumentNullException("action");
            DelegateTask task = new DelegateTask(recurring, interval, action);
            Schedule(task);
            return task;
        }
        public static Task Schedule<T>(Action<T> action, T argument, bool recurring, float interval)
        {
            if (action == null)
                throw new ArgumentNullException("action");
            DelegateTask<T> task = new DelegateTask<T>(recurring, interval, action, argument);
            Schedule(task);
            return task;
        }
        public static Task Schedule<T1, T2>(Action<T1, T2> action, T1 argument1, T2 argument2, bool recurring, float interval)
        {
            if (action == null)
                throw new ArgumentNullException("action");
            DelegateTask<T1, T2> task = new DelegateTask<T1, T2>(recurring, interval, action, argument1, argument2);
            Schedule(task);
            return task;
        }
        public static Task Schedule<T1, T2, T3>(Action<T1, T2, T3> action, T1 argument1, T2 argument2, T3 argument3, bool recurring, float interval)
        {
            if (action == null)
                throw new ArgumentNullException("action");
            DelegateTask<T1, T2, T3> task = new DelegateTask<T1, T2, T3>(recurring, interval, action, argument1, argument2, argument3);
            Schedule(task);
            return task;
        }
        /// <summary>
        /// <para>Stop execution of this task even if it was scheduled.</para>
        /// </summary>
        /// <param name="task">Task to unschedule.</param>
        /// <exception cref="ArgumentNullException">When <paramref name="task"/> is null.</exception>
        public static void Unschedule(Task task)
        {
            if (task == null)
                throw new ArgumentNullException("task");
            // The task stays in the list until the next DoWork finds it stopped and removes it.
            // Scheduling it again before then resumes it.
            task.Stop();
        }

        /// <summary>
        /// When an ITask is wrapped by Schedule(ITask), Recurring and Interval are read once and
        /// not read again.
        /// </summary>
        public interface ITask
        {
            bool Recurring { get; }
            float Interval { get; }

            void DoWork();
        }
        public abstract class Task : ITask
        {
            public bool Recurring { get { return recurring; } }
            public float Interval { get { return interval; } }
            /// <summary>
            /// <para>Gets the time left from the total interval before this task is executed.</para>
            /// </summary>
            public float TimeLeft { get { return interval - timer; } }

            /// <summary>
            /// Set by Stop and cleared by Schedule. While it is set, Update returns false, so
            /// DoWork drops the task.
            /// </summary>
            internal bool Stopped { get { return stopped; } set { stopped = value; } }

            private readonly bool recurring;
            private readonly float interval;
            /// <summary>
            /// Seconds accumulated toward the next run. After a recurring run, the overshoot past
            /// interval is kept.
            /// </summary>
            private float timer;
            private bool stopped;

            public Task(bool recurring, float interval)
            {
                this.recurring = recurring;
                this.interval = Math.Max(interval, 0);
            }
            public abstract void DoWork();
            /// <summary>
            /// Returns false when the task should leave the list. For example, with a recurring
            /// interval of 0.5, a timer of 0.3 plus a delta of 0.4 gives 0.7, so DoWork runs and
            /// the timer drops to 0.2. At most one run happens per call, so a delta of 1.2 from 0
            /// leaves the timer at 0.7, and the next call runs it again.
            /// </summary>
            internal bool Update(float deltaTime)
            {
                if (stopped)
                    return false;
                bool result = true;
                timer += deltaTime;
                if (timer >= interval)
                {
                    try
                    {
                        DoWork();
                        if (recurring)
                        {
                            timer -= interval;
                        }
                        else
                        {
                            // A one-shot task ends after its run, and the timer is pinned at
                            // interval so TimeLeft reads 0.
                            result = false;
                            timer = interval;
                        }
                    }
                    catch(AbortTimedTaskException)
                    {
                        // Aborting ends the task, recurring or not, without logging.
                        result = false;
                        timer = interval;
                    }
                    catch(Exception e)
                    {
                        // Any other exception also ends the task, and it is then logged.
                        result = false;
                        timer = interval;
                        Debug.LogException(e);
                    }
                }
                return result;
            }
            /// <summary>
            /// <para>Stop execution of this task even if it was scheduled.</para>
            /// </summary>
            public void Stop()
            {
                if (stopped)
                    return;
                stopped = true;
            }
        }
        /// <summary>
        /// Adapts an ITask to Task by copying its Recurring and Interval at construction and
        /// forwarding DoWork to it.
        /// </summary>
        private class TaskContainer : Task
        {
            private ITask task;

            public TaskContainer(ITask task) : base(task.Recurring, task.Interval)
            {
                this.task = task;
            }
            public override void DoWork()
            {
                task.DoWork();
            }
        }
        /// <summary>
        /// The delegate task classes check the action for null themselves, so they can be built and
        /// passed to Schedule(Task) directly. Each run invokes the action with the arguments stored
        /// at construction.
        /// </summary>
        public class DelegateTask : Task
        {
            private Action action;

            public DelegateTask(bool recurring, float interval, Action action) : base(recurring, interval)
            {
                if (action == null)
                    throw new ArgumentNullException("action");
                this.action = action;
            }

            public override void DoWork()
            {
                action.Invoke();
            }
        }
        public class DelegateTask<T> : Task
        {
            private Action<T> action;
            private T argument;

            public DelegateTask(bool recurring, float interval, Action<T> action, T argument) : base(recurring, interval)
            {
                if (action == null)
                    throw new ArgumentNullException("action");
                this.action = action;
                this.argument = argument;
            }

            public override void DoWork()
            {
                action.Invoke(argument);
            }
        }
        public class DelegateTask<T1, T2> : Task
        {
            private Action<T1, T2> action;
            private T1 argument1;
            private T2 argument2;

            public DelegateTask(bool recurring, float interval, Action<T1, T2> action, T1 argument1, T2 argument2) : base(recurring, interval)
            {
                if (action == null)
                    throw new ArgumentNullException("action");
                this.action = action;
                this.argument1 = argument1;
                this.argument2 = argument2;
            }

            public override void DoWork()
            {
                action.Invoke(argument1, argument2);
            }
        }
        public class DelegateTask<T1, T2, T3> : Task
        {
            private Action<T1, T2, T3> action;
            private T1 argument1;
            private T2 argument2;
            private T3 argument3;

            public DelegateTask(bool recurring, float interval, Action<T1, T2, T3> action, T1 argument1, T2 argument2, T3 argument3) : base(recurring, interval)
            {
                if (action == null)
                    throw new ArgumentNullException("action");
                this.action = action;
                this.argument1 = argument1;
                this.argument2 = argument2;
                this.argument3 = argument3;
            }

            public override void DoWork()
            {
                action.Invoke(argument1, argument2, argument3);
            }
        }
    }
}
