using System;

namespace Utils.Unity
{
    /// <summary>
    /// <para>Throw this in <see cref="TimedTasks.Task.DoWork"/> to abort a task prematurely without logging an
    /// exception.</para>
    /// </summary>
    public sealed class AbortTimedTaskException : Exception
    {
        public AbortTimedTaskException() : base("This exception should only be used for aborting timed tasks.")
        { }
    }
}
