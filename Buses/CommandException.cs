using System;
using System.Runtime.Serialization;

namespace Buses
{
	/// <summary>
	/// Исключение, появляющееся, когда устройство не приняло данные команды (код ошибки Modbus 3)
	/// </summary>
    [Serializable]
	public class CommandException : ReadException
	{
		public CommandException()
		{

		}

		public CommandException(string message)
			: base(message)
		{

		}

		public CommandException(string message, Exception inner)
			: base(message, inner)
		{

		}

		protected CommandException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{

		}
	}
}
