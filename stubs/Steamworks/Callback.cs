// Stand-in for Steamworks.NET Callback<T> and CallResult<T>: handlers that SteamAPI.RunCallbacks calls.
using System;

namespace Steamworks
{
    public sealed class Callback<T> where T : struct
    {
        public delegate void DispatchDelegate(T param);

        private readonly Action<object> mHandler;

        private Callback(DispatchDelegate func)
        {
            mHandler = o => func((T)o);
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            Callback<T> callback = new Callback<T>(func);
            SteamLocalClient.Register(typeof(T), callback.mHandler);
            return callback;
        }
    }

    public sealed class CallResult<T> where T : struct
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private APIDispatchDelegate mFunc;
        private ulong mCall;

        public static CallResult<T> Create(APIDispatchDelegate func = null)
        {
            return new CallResult<T> { mFunc = func };
        }

        // Waits for the result of hAPICall; a newer Set replaces an older pending one.
        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null)
            {
                mFunc = func;
            }
            mCall = hAPICall.m_SteamAPICall;
            SteamLocalClient.SetCallResult(hAPICall, (result, ioFailure) =>
            {
                if (mCall != hAPICall.m_SteamAPICall)
                {
                    return;
                }
                mCall = 0;
                mFunc?.Invoke((T)result, ioFailure);
            });
        }
    }
}
