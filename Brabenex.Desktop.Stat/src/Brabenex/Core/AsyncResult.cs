using System;

namespace Brabenex.Core
{
    /// <summary>
    /// Adds a typed result on top of the base completion and exception handling.
    /// </summary>
    internal class AsyncResult<TResult> : AsyncResultNoResult
    {
        private TResult m_result;
        
        #region Constructor

        public AsyncResult(AsyncCallback asyncCallback, Object state)
            : base(asyncCallback, state)
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The result is stored before the base call marks completion, so EndInvoke finds it
        /// already set.
        /// </summary>
        public void SetAsCompleted(TResult result, bool completedSynchronously)
        {
            // Save the asynchronous operation's result
            m_result = result;

            // Tell the base class that the operation completed sucessfully (no exception)
            base.SetAsCompleted(null, completedSynchronously);
        }

        public new TResult EndInvoke()
        {
            base.EndInvoke();                 // This will throw an exception if the operation faulted
            return m_result;    // Return the result
        }
        #endregion
    }  
}
