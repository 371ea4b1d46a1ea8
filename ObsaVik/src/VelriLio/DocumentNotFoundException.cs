using System;

namespace VelriLio
{
    /// <summary>
    /// Raised by the data layer when a stored document is not there.
    /// </summary>
    public class DocumentNotFoundException : Exception
    {
        public DocumentNotFoundException(string message) : base(message)
        {
        }
    }
}
