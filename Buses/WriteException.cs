using System;
using System.Runtime.Serialization;

namespace Buses
{
	/// <summary>
	/// Исключение, возникающее при ошибке записи данных в устройство
	/// </summary>
    [Serializable]
	public class WriteException : BusException
	{
		public WriteException()
		{

		}

		public WriteException(string message)
			: base(message)
		{

		}

		public WriteException(string message, Exception inner)
			: base(message, inner)
		{

		}

		protected WriteException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{

		}
	}
}
