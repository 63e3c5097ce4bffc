// Stand-in for Unity's AsyncOperation: finishes on the next frame of the stand-in's loop (scenes wait for activation).
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal Action finish; // the work done on finishing (a request sets its own once made, as the work fills it)
        bool activation = true;

        internal AsyncOperation(Action finish)
        {
            this.finish = finish;
            Engine.Track(this);
        }

        public event Action<AsyncOperation> completed;
        public bool isDone { get; private set; }
        public float progress { get; private set; }
        public bool allowSceneActivation { get { return activation; } set { activation = value; } }

        internal bool Step()
        {
            progress = 0.9f;
            if (!activation) return false;
            finish?.Invoke();
            progress = 1f;
            isDone = true;
            completed?.Invoke(this);
            return true;
        }
    }
}
