using System;
using System.ComponentModel;

namespace FenveLor.Models
{
    /// <summary>
    /// Wraps a BackgroundWorker completion. Exactly one of Cancelled, Error and Result is set.
    /// </summary>
    class ProgressDialogResult
    {
        /// <summary>
        /// The result of calling ProgressDialog.ShowDialog.
        /// </summary>
        public object Result { get; private set; }

        /// <summary>
        /// True if the called was cancelled.
        /// </summary>
        public bool Cancelled { get; private set; }

        /// <summary>
        /// The error if the DoWork function errored.
        /// </summary>
        public Exception Error { get; private set; }

        /// <summary>
        /// True if an error occurred during the DoWork function.
        /// </summary>
        public bool OperationFailed
        {
            get { return Error != null; }
        }

        /// <summary>
        /// Creates a new result from the result of the RunWorkerCompletedEventArgs event.
        /// </summary>
        /// <param name="e">The event arguments from the RunWorkerCompleted event.</param>
        public ProgressDialogResult(RunWorkerCompletedEventArgs e)
        {
            // Cancellation is checked first and Error second, because reading e.Result throws when
            // the work was cancelled or failed. As a result, a cancelled run never records its
            // error.
            if (e.Cancelled)
                Cancelled = true;
            else if (e.Error != null)
                Error = e.Error;
            else
                Result = e.Result;
        }
    }
}
