using System;
using System.Threading;

namespace Brabenex.Core
{
    /// <summary>
    /// An IAsyncResult that completes once, with or without an exception. EndInvoke waits for
    /// completion and rethrows the exception the operation ended with.
    /// </summary>
    internal class AsyncResultNoResult : IAsyncResult
    {
        private readonly AsyncCallback m_asyncCallback;
        private readonly Object m_asyncState;
        private readonly ManualResetEvent m_asyncWaitHandle = new ManualResetEvent(false);
        private bool m_completedSynchronously;
        /// <summary>
        /// Volatile so that IsCompleted polled from another thread sees the completion.
        /// </summary>
        private volatile bool m_isCompleted;
        private Exception m_exception;

        public AsyncResultNoResult(AsyncCallback asyncCallback, Object state)
        {
            m_asyncCallback = asyncCallback;
            m_asyncState = state;
        }

        /// <summary>
        /// Call this once. The handle is set before the callback, so a callback that calls
        /// EndInvoke does not block.
        /// </summary>
        public void SetAsCompleted(Exception exception, bool completedSynchronously)
        {
            m_exception = exception;
            m_completedSynchronously = completedSynchronously;
            m_isCompleted = true;
            m_asyncWaitHandle.Set();
            if (m_asyncCallback != null)
                m_asyncCallback(this);
        }

        public void EndInvoke()
        {
            m_asyncWaitHandle.WaitOne();
            // The handle is closed here, so EndInvoke may be called only once, and AsyncWaitHandle
            // is unusable afterwards.
            m_asyncWaitHandle.Close();
            if (m_exception != null)
                throw m_exception;
        }

        public Object AsyncState { get { return m_asyncState; } }
        public WaitHandle AsyncWaitHandle { get { return m_asyncWaitHandle; } }
        public bool CompletedSynchronously { get { return m_completedSynchronously; } }
        public bool IsCompleted { get { return m_isCompleted; } }
    }
}
