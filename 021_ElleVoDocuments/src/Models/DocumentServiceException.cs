using System;

namespace ElleVo.Documents.Models
{
    /// <summary>
    /// This class represents a document service exception
    /// </summary>
    public class DocumentServiceException : Exception
    {
        /// <summary>
        /// This is the default constructor
        /// </summary>
        public DocumentServiceException(string message) : base(message)
        {
        }
    }
}
