/*
 * Serializable bus exception for a bad reply from a device; CommandException derives from it, so a
 * handler for read errors also catches commands the device refused.
 */
using System;
using System.Runtime.Serialization;

namespace Buses
{
	/// <summary>
	/// Исключение, возникающее при ошибке чтения ответа устройства
	/// </summary>
    [Serializable]
	public class ReadException : BusException
	{
		public ReadException()
		{

		}

		public ReadException(string message)
			: base(message)
		{

		}

		public ReadException(string message, Exception inner)
			: base(message, inner)
		{

		}

		protected ReadException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{

		}
	}
}
