/*
 * Defines the ReadException subtype that Modbus.getException throws for device exception code 2;
 * RecieveBytes rethrows ReadException types unwrapped.
 */
using System;
using System.Runtime.Serialization;

namespace Buses
{
	/// <summary>
	/// Класс исключения, появляющегося, когда устройство не смогло обработать запрос
	/// </summary>
    [Serializable]
	public class BadRegisterCountException : ReadException
	{
		public BadRegisterCountException()
		{

		}

		public BadRegisterCountException(string message)
			: base(message)
		{

		}

		public BadRegisterCountException(string message, Exception inner)
			: base(message, inner)
		{

		}

		/// <summary>
		/// Used when the exception is deserialized, matching the Serializable attribute on the
		/// class.
		/// </summary>
		protected BadRegisterCountException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{

		}
	}
}
