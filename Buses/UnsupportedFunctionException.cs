/*
 * Derives directly from Exception rather than BusException or ReadException, so handlers written
 * for the bus exception types do not catch it; it adds no members beyond the standard
 * constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Buses
{
	/// <summary>
	/// Класс исключения, появляющегося, когда функция обмена не поддерживается устройством
	/// </summary>
    [Serializable]
	public class UnsupportedFunctionException : Exception
	{
		public UnsupportedFunctionException()
		{

		}

		public UnsupportedFunctionException(string message)
			: base(message)
		{

		}

		public UnsupportedFunctionException(string message, Exception inner)
			: base(message, inner)
		{

		}

		protected UnsupportedFunctionException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{

		}
	}
}
