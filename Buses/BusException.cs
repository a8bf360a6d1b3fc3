/*
 * Serializable root of the bus exceptions, so one catch covers read, command and write errors;
 * each constructor only passes its arguments on to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Buses
{
	/// <summary>
	/// Базовый класс исключений обменного канала
	/// </summary>
    [Serializable]
	public class BusException : Exception
	{
		public BusException()
		{

		}

		public BusException(string message)
			: base(message)
		{

		}

		public BusException(string message, Exception inner)
			: base(message, inner)
		{

		}

		protected BusException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{

		}
	}
}
