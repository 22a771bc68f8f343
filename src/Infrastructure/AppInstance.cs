namespace Alnotor.Infrastructure
{
	/// <summary>
	/// Сведения о приложении, драйвер для которого регистрируется
	/// </summary>
	public class AppInstance
	{
	}
}
