using System;
using System.Runtime.Serialization;

namespace Buses
{
	/// <summary>
	/// Исключение, появляющееся, когда значение входа устройства выходит за пределы настроек
	/// </summary>
    [Serializable]
	public class InputOutOfRangeException : ReadException
	{
		/// <summary>
		/// Raised for Modbus error code 4; because it derives from ReadException, RecieveBytes
		/// passes it on unchanged.
		/// </summary>
		public InputOutOfRangeException()
		{

		}

		public InputOutOfRangeException(string message)
			: base(message)
		{

		}

		public InputOutOfRangeException(string message, Exception inner)
			: base(message, inner)
		{

		}

		protected InputOutOfRangeException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{

		}
	}
}
