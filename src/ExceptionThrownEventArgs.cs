/*
 * Carries an exception and an ExceptionType so that a handler of ExceptionThrown can tell a
 * critical failure, such as Server.Start failing to listen on its port, from a non-critical one,
 * such as a failure with a single peer in the accept callback.
 */
using System;

namespace i4ClientCore
{
    /// <summary>
    /// Data for the ExceptionThrown event: the exception and whether the server must stop.
    /// </summary>
    public class ExceptionThrownEventArgs : EventArgs
    {
        #region Declarations

        private readonly Exception exception;
        private readonly ExceptionType exceptionType;

        #endregion

        #region Constructor

        public ExceptionThrownEventArgs(Exception exception, ExceptionType exceptionType)
        {
            this.exception = exception;
            this.exceptionType = exceptionType;
        }

        #endregion

        #region Properties

        public Exception Exception
        {
            get { return exception; }
        }

        public ExceptionType ExceptionType
        {
            get { return exceptionType; }
        }

        #endregion
    }
}
