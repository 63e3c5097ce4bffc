/*
 * Collects jobs from any caller into a locked queue and runs them as a batch each time DoWork is
 * called. The Schedule overloads wrap an Action and up to three arguments in a matching
 * DelegateJob, which stores the arguments and passes them to the action when Run is called. DoWork
 * copies and clears the queue under the lock, then runs the copied jobs outside the lock in the
 * order they were scheduled. Any exception from a job is logged, and the remaining jobs still run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Utils.Unity
{
    public static class MainThreadScheduler
    {
        /// <summary>
        /// Reads the count under the same lock that Schedule and DoWork use, so the value is a
        /// consistent snapshot, though it can change as soon as the lock is released.
        /// </summary>
        public static int JobCount
        {
            get
            {
                lock (jobsSyncObj)
                    return jobQueue.Count;
            }
        }

        private static Queue<IJob> jobQueue = new Queue<IJob>();
        /// <summary>
        /// Guards every access to jobQueue, because Queue&lt;T&gt; is not thread-safe on its own.
        /// </summary>
        private static object jobsSyncObj = new object();

        internal static void DoWork()
        {
            IJob[] jobs;
            lock (jobsSyncObj)
            {
                // Copying and clearing under the lock, then running outside it, lets other threads
                // keep scheduling while jobs run. A job that schedules another job adds it to the
                // emptied queue, so the new job runs on the next DoWork call and not in this
                // batch.
                jobs = jobQueue.ToArray();
                jobQueue.Clear();
            }
            foreach (IJob job in jobs)
            {
                // A throwing job is reported through Debug.LogException, and the loop goes on to
                // the next job instead of dropping the rest of the batch.
                try
                {
                    job.Run();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
        public static void Schedule(IJob job)
        {
            // A null job is rejected when it is scheduled rather than failing later inside DoWork.
            if (job == null)
                throw new ArgumentNullException("job");
            lock (jobsSyncObj)
                jobQueue.Enqueue(job);
        }
        public static void Schedule(Action action)
        {
            if (action == null)
                throw new ArgumentNullException("action");
            Schedule(new DelegateJob(action));
        }
        /// <summary>
        /// The argument is stored in the job now and passed when it runs, so a value type keeps the
        /// value it had at scheduling time, while a reference type shows any later changes to the
        /// object.
        /// </summary>
        public static void Schedule<T>(Action<T> action, T argument)
        {
            if (action == null)
                throw new ArgumentNullException("action");
            Schedule(new DelegateJob<T>(action, argument));
        }
        public static void Schedule<T1, T2>(Action<T1, T2> action, T1 argument1, T2 argument2)
        {
            if (action == null)
                throw new ArgumentNullException("action");
            Schedule(new DelegateJob<T1, T2>(action, argument1, argument2));
        }
        public static void Schedule<T1, T2, T3>(Action<T1, T2, T3> action, T1 argument1, T2 argument2, T3 argument3)
        {
            if (action == null)
                throw new ArgumentNullException("action");
            Schedule(new DelegateJob<T1, T2, T3>(action, argument1, argument2, argument3));
        }

        /// <summary>
        /// Custom jobs can implement this interface and be passed to Schedule(IJob) directly. Each
        /// scheduled entry has Run called once, because DoWork clears the queue before running the
        /// batch.
        /// </summary>
        public interface IJob
        {
            void Run();
        }
        public sealed class DelegateJob : IJob
        {
            private Action action;

            public DelegateJob(Action action)
            {
                if (action == null)
                    throw new ArgumentNullException("action");
                this.action = action;
            }

            public void Run()
            {
                action.Invoke();
            }
        }
        public sealed class DelegateJob<T> : IJob
        {
            private Action<T> action;
            private T argument;

            public DelegateJob(Action<T> action, T argument)
            {
                if (action == null)
                    throw new ArgumentNullException("action");
                this.action = action;
                this.argument = argument;
            }
            
            public void Run()
            {
                action.Invoke(argument);
            }
        }
        public sealed class DelegateJob<T1, T2> : IJob
        {
            private Action<T1, T2> action;
            private T1 argument1;
            private T2 argument2;

            public DelegateJob(Action<T1, T2> action, T1 argument1, T2 argument2)
            {
                if (action == null)
                    throw new ArgumentNullException("action");
                this.action = action;
                this.argument1 = argument1;
                this.argument2 = argument2;
            }

            public void Run()
            {
                action.Invoke(argument1, argument2);
            }
        }
        public sealed class DelegateJob<T1, T2, T3> : IJob
        {
            private Action<T1, T2, T3> action;
            private T1 argument1;
            private T2 argument2;
            private T3 argument3;

            public DelegateJob(Action<T1, T2, T3> action, T1 argument1, T2 argument2, T3 argument3)
            {
                if (action == null)
                    throw new ArgumentNullException("action");
                this.action = action;
                this.argument1 = argument1;
                this.argument2 = argument2;
                this.argument3 = argument3;
            }

            public void Run()
            {
                action.Invoke(argument1, argument2, argument3);
            }
        }
    }
}
