using System.IO.Ports;

namespace Buses
{
	/// <summary>
	/// Интерфейс для параметров последовательного порта
	/// </summary>
	public interface ISerialInterface
	{
		/// <summary>
		/// Скорость передачи данных
		/// </summary>
		int BaudRate { get; set; }

		/// <summary>
		/// Чётность пакетов
		/// </summary>
		Parity Parity { get; set; }

		/// <summary>
		/// Временные интервалы пакетов
		/// </summary>
		StopBits StopBits { get; set; }
	}
}
