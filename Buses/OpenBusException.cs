/*
 * Thrown by ASCIIbus when PortName, BaudRate, Parity or StopBits is set while the port is open,
 * and by Open, which passes the SerialPort failure as the inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace Buses
{
	/// <summary>
	/// Класс исключения, возникающего при попытке открытия порта обмена
	/// </summary>
    [Serializable]
	public class OpenBusException : BusException
	{
		public OpenBusException()
		{

		}

		public OpenBusException(string message)
			: base(message)
		{

		}

		public OpenBusException(string message, Exception inner)
			: base(message, inner)
		{

		}

		protected OpenBusException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{

		}
	}
}
