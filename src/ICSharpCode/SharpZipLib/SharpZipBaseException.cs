using System;
using System.Runtime.Serialization;

namespace ICSharpCode.SharpZipLib
{
    /// <summary>
    /// SharpZlibExceptions 基础类.
    /// </summary>
    [Serializable]
    public class SharpZipBaseException : ApplicationException
    {
        /// <summary>
        /// Deserialization constructor 
        /// </summary>
        protected SharpZipBaseException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Initializes a new instance of the SharpZipBaseException class.
        /// </summary>
        public SharpZipBaseException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the SharpZipBaseException class with a specified error message.
        /// </summary>
        ///<param name="message">
        /// A message describing the exception.
        /// </param>
        public SharpZipBaseException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the SharpZipBaseException class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        ///<param name="message">
        /// A message describing the exception.
        /// </param>
        /// <param name="innerException">
        /// The exception that is the cause of the current exception. If the innerException parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.
        /// </param>
        public SharpZipBaseException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
