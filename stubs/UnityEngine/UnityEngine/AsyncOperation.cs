// Stand-in for Unity's AsyncOperation: finishes on the next frame of the stand-in's loop (scenes wait for activation).
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        readonly Action finish;
        bool activation = true;

        internal AsyncOperation(Action finish)
        {
            this.finish = finish;
            Engine.Track(this);
        }

        public event Action<AsyncOperation> completed;
        public bool isDone { get; private set; }
        public float progress { get; private set; }
        public int priority { get; set; }
        public bool allowSceneActivation { get { return activation; } set { activation = value; } }

        internal virtual void Finish() { finish?.Invoke(); }

        internal bool Step()
        {
            progress = 0.9f;
            if (!activation) return false;
            Finish();
            progress = 1f;
            isDone = true;
            completed?.Invoke(this);
            return true;
        }
    }
}
