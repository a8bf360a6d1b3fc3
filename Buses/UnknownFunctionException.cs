/*
 * Thrown by Modbus.getException when a device exception reply carries code 1; as a ReadException,
 * RecieveBytes passes it to callers unwrapped.
 */
using System;
using System.Runtime.Serialization;

namespace Buses
{
	/// <summary>
	/// Класс исключения, появляющегося при обращении к несуществующей функции устройства
	/// </summary>
    [Serializable]
    public class UnknownFunctionException : ReadException
    {

		public UnknownFunctionException()
		{

		}

		/// <summary>
		/// Receives the fixed text chosen in Modbus.getException.
		/// </summary>
		public UnknownFunctionException(string message)
			: base(message)
		{

		}

		public UnknownFunctionException(string message, Exception inner)
			: base(message, inner)
		{

		}

		protected UnknownFunctionException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{

		}
	}
}
