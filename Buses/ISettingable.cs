namespace Buses
{
	/// <summary>
	/// Интерфейс-метка для объектов, настройки которых можно изменить в окне настроек
	/// </summary>
	public interface ISettingable
	{
	}
}
