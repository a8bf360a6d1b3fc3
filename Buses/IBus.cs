namespace Buses {
	/// <summary>
	/// Интерфейс для стандартных функций любого обменного канала с устройством
	///</summary>
	public interface IBus : ISettingable
	{

		/// <summary>
		/// Функция для закрытия обменного канала
		/// </summary>
		void Close();


		/// <summary>
		/// Описание обменного канала
		/// </summary>
		string Description { get; }

		/// <summary>
		/// Открыт ли обменный канал для работы с устройством
		/// </summary>
		bool isOpen { get; }

		/// <summary>
		/// Функция для открытия обменного канала
		/// </summary>
		void Open();

		/// <summary>
		/// Преобразование объекта в строку
		/// </summary>
		/// <returns>Строку, содержащую тип обменного канала</returns>
		string ToString();

		/// <summary>
		/// Функция для отправления команды устройству
		/// </summary>
		/// <param name="command">Команда для отправки</param>
		/// <returns>Текстовый ответ устройства</returns>
		string SendCommand(string command);

		/// <summary>
		/// Полное описание обменного канала, содержащее указание названия класса обменного канала, и его параметры по умолчанию
		/// </summary>
		string FullDescription { get; }
	}
}
