/*
 * Signals a checksum mismatch: ASCIIbus.Read throws it with no message, Modbus.checkCRC with a
 * message, and both readers rethrow it without wrapping.
 */
using System;
using System.Runtime.Serialization;

namespace Buses
{
	/// <summary>
	/// Исключение, возникающее при ошибке CRC-суммы
	/// </summary>
    [Serializable]
	public class CRCException : BusException
	{
		public CRCException()
		{

		}

		public CRCException(string message)
			: base(message)
		{

		}

		public CRCException(string message, Exception inner)
			: base(message, inner)
		{

		}

		protected CRCException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{

		}
	}
}
