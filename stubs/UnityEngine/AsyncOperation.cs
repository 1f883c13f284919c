// Stand-in for UnityEngine.AsyncOperation (Unity engine): progress and completion of a background job.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal bool mDone;
        internal float mProgress;
        internal bool mActivationSeen;
        Action<AsyncOperation> mCompleted;

        public bool isDone { get { return mDone; } }

        public float progress { get { return mProgress; } }

        public int priority { get; set; }

        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (mDone) value(this);
                else mCompleted += value;
            }
            remove { mCompleted -= value; }
        }

        internal void Finish()
        {
            mDone = true;
            mProgress = 1f;
            if (mCompleted != null) mCompleted(this);
        }
    }
}
