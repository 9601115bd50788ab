using System.Windows;

namespace Alpha_Feed_Reader
{
	public partial class App : Application
	{
	}
}
