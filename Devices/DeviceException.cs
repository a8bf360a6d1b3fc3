/*
 * Declares two serializable exception types with the usual constructor set: empty, with a message,
 * and with a message plus inner exception.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
namespace Devices
{
    /// <summary>
    /// Exception for specific from methods Identify of iDevice instances
    /// </summary>
    [Serializable]
    public class DeviceNotFoundException : Exception
    {
        public DeviceNotFoundException() { }
        public DeviceNotFoundException(string message) : base(message) { }
        public DeviceNotFoundException(string message, Exception inner) : base(message, inner) { }
        /// <summary>
        /// This constructor rebuilds the exception from serialized data, and it is protected so
        /// only deserialization and subclasses call it.
        /// </summary>
        protected DeviceNotFoundException(
          SerializationInfo info,
          StreamingContext context)
            : base(info, context) { }
    }

    [Serializable]
    public class DeviceUnsupportedException : Exception
    {
        public DeviceUnsupportedException() { }
        public DeviceUnsupportedException(string message) : base(message) { }
        public DeviceUnsupportedException(string message, Exception inner) : base(message, inner) { }
        protected DeviceUnsupportedException(
          SerializationInfo info,
          StreamingContext context)
            : base(info, context) { }
    }
}
