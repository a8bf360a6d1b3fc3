/*
 * Subtype of ReadException, so any handler catching ReadException also catches it; it carries only
 * the message and inner exception given to its constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Buses
{
	/// <summary>
	/// Класс исключения, появляющегося при возникновении ошибки на устройстве обмена
	/// </summary>
    [Serializable]
	public class DeviceUnidentifieException : ReadException
	{
		public DeviceUnidentifieException()
		{
		}

		public DeviceUnidentifieException(string message)
			: base(message)
		{

		}

		public DeviceUnidentifieException(string message, Exception inner)
			: base(message, inner)
		{

		}

		protected DeviceUnidentifieException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{

		}
	}
}
