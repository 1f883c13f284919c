// Stand-in for UnityEngine.AsyncOperation (Unity engine): progress and completion of a background job.

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal bool mDone;
        internal float mProgress;
        internal bool mActivationSeen;

        public bool isDone { get { return mDone; } }

        public float progress { get { return mProgress; } }

        public bool allowSceneActivation { get; set; } = true;

        internal void Finish()
        {
            mDone = true;
            mProgress = 1f;
        }
    }
}
