using System.Diagnostics;
using System.Windows;

namespace MouseTracker
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		/// <summary>
		/// Only one copy runs: a second one shuts down, and MainWindow skips its setup when the
		/// shutdown mode is explicit.
		/// </summary>
		private void Application_Startup(object sender, StartupEventArgs e)
		{
			if (ProcessHelper.FindProcesses(Process.GetCurrentProcess().ProcessName).Count > 1)
			{
				this.ShutdownMode = ShutdownMode.OnExplicitShutdown;
				this.Shutdown();
			}
		}

		private void Application_Exit(object sender, ExitEventArgs e)
		{
			IxveNo.IxveNoManager.Deinit();
		}
	}
}
