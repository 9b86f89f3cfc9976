/*
 * Runs the tracker window. A 100 ms DispatcherTimer samples the cursor on each tick, adds the
 * pixel distance since the previous sample to the day, month, year and total counters held in
 * Lapse, and derives a speed; the results go to the labels and the tacho control. While the user
 * drags the top strip of the window, the same tick moves the window instead of counting, and the
 * new position is written to Settings on the next counting tick. Settings supplies the language,
 * design, monitor size, units and window position, and Lapse is saved every few seconds and on
 * closing. Minimizing hides the window behind a tray icon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using System.IO;
using MouseTracker.Classes;
using System.Windows.Threading;
using System.Xml.Linq;

namespace MouseTracker
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		protected Settings Settings = new Settings();
		protected Lapse Lapse = new Lapse();
		/// <summary>
		/// A value of (0,0) means no sample has been taken yet, so updateValues stores the first
		/// position without counting any distance.
		/// </summary>
		protected Point LastMousePos = new Point(0, 0);
		protected DateTime LastSaved = DateTime.Now;
		/// <summary>
		/// Cursor position inside the window when a drag began, so that the same point of the
		/// window stays under the cursor while it moves.
		/// </summary>
		protected Point MoveOffset = new Point(0, 0);
		/// <summary>
		/// Set by a press on the top strip and cleared on release or when the cursor leaves the
		/// window; the timer tick checks it to choose between moving and counting.
		/// </summary>
		protected bool InMove = false;

		protected System.Windows.Forms.NotifyIcon notifyIcon;

		#region Windows Styles
		// See http://opsive.com/forum/support.aspx?harticleid=255
		private const int GWL_EXSTYLE = -20;
		/// <summary>
		/// Extended style added in Window_Loaded; a tool window gets no taskbar button.
		/// </summary>
		private const int WS_EX_TOOLWINDOW = 0x0080;
		private const int WS_EX_APPWINDOW = 0x00040000;

		[System.Diagnostics.CodeAnalysis.SuppressMessage(
			"Microsoft.Portability", "CA1901:PInvokeDeclarationsShouldBePortable",
			MessageId = "return")]
		[System.Runtime.InteropServices.DllImport("user32.dll")]
		public static extern int SetWindowLong(IntPtr window, int index, int value);

		[System.Diagnostics.CodeAnalysis.SuppressMessage(
			"Microsoft.Portability", "CA1901:PInvokeDeclarationsShouldBePortable",
			MessageId = "return")]
		[System.Runtime.InteropServices.DllImport("user32.dll")]
		public static extern int GetWindowLong(IntPtr window, int index);

		#endregion

		public MainWindow()
		{
			this.InitializeComponent();

			// With explicit shutdown mode the constructor stops after building the controls, so no
			// language, tray icon, timer, text or position is set up.
			if (Application.Current.ShutdownMode == ShutdownMode.OnExplicitShutdown)
				return;

			// Languages must be registered and selected before any translated text below is read.
			Ash_Lang2.AshLangManager.Add(MouseTracker.Classes.Pathes.LangPath, "MouseTracer-", "MouseTracer");
			Ash_Lang2.AshLangManager.CurrentLanguage = Settings.LanguageID;

			notifyIcon = new System.Windows.Forms.NotifyIcon();
			notifyIcon.BalloonTipText = Ash_Lang2.AshLangManager._("MouseTracer.MainWindow.BalloonTipText", "The app has been minimized. Click the tray icon to show.");
			// The tray tooltip is the application name with one fixed word removed and the
			// surrounding spaces trimmed.
			notifyIcon.Text = (Codeman.ApplicationName.Replace("Pelmerel", null)).Trim();

			Stream resource = Application.GetResourceStream(new Uri("pack://application:,,,/MouseTracker;component/Resources/ico_MouseTracer.ico")).Stream;

			notifyIcon.Icon = new System.Drawing.Icon(resource);
			notifyIcon.Click += new EventHandler(notifyIcon_Click);

			DispatcherTimer dispatcherTimer = new DispatcherTimer();
			dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
			// Ticks are 100 ms apart, and updateValues multiplies each step by 10 to get a
			// per-second rate, so changing this interval also changes the speed scale.
			dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
			dispatcherTimer.Start();

			updateTexts();
			// On this first call LastMousePos is still (0,0), so it only records where the cursor
			// is.
			updateValues();

			MinimizeButton.ToolTip = new ToolTip() { Content = Ash_Lang2.AshLangManager._("MouseTracer.MainWindow.Minimize", "Minimize to Tray") };
			CloseButton.ToolTip = new ToolTip() { Content = Ash_Lang2.AshLangManager._("MouseTracer.MainWindow.Close", "Close Application") };
			SettingsButton.ToolTip = new ToolTip() { Content = Ash_Lang2.AshLangManager._("MouseTracer.MainWindow.Settings", "Settings and Statistics") };

			// A stored coordinate within half a unit of zero counts as unset, and the window is
			// then placed 4 units from the top-right corner of the primary screen. Example: a
			// screen 1920 wide and a window 200 wide give Left 1716.
			if (Settings.Left > 0.5 || Settings.Left < -0.5)
				this.Left = Settings.Left;
			else
				this.Left = SystemParameters.PrimaryScreenWidth - this.Width - 4;

			if (Settings.Top > 0.5 || Settings.Top < -0.5)
				this.Top = Settings.Top;
			else
				this.Top = 4;


			this.Topmost = Settings.AlwaysOnTop;

			updateDesign();

			IxveNo.IxveNoManager.Init();
		}

		/// <summary>
		/// Reverses Window_StateChanged, which hid the window when it was minimized.
		/// </summary>
		void notifyIcon_Click(object sender, EventArgs e)
		{
			this.Show();
			this.WindowState = WindowState.Normal;
			this.Activate();
		}

		/// <summary>
		/// If the chosen PNG is missing, Settings.Design itself is switched to Default. The image
		/// is drawn unscaled and untiled as the grid background. An XML file of the same name may
		/// hold a color element whose r, g and b attributes, parsed as bytes from 0 to 255, recolor
		/// all six text and value labels; without that file the label colors are left as they are.
		/// </summary>
		protected void updateDesign()
		{
			ImageBrush ib = new ImageBrush();
			if (!File.Exists(Pathes.DesignPath + Settings.Design + ".png"))
				Settings.Design = "Default";

			ib.ImageSource = new BitmapImage(new Uri(Pathes.DesignPath + Settings.Design + ".png", UriKind.Absolute));
			ib.TileMode = TileMode.None;
			ib.Stretch = Stretch.None;

			if (File.Exists(Pathes.DesignPath + Settings.Design + ".xml"))
			{
				XElement doc = XElement.Load(Pathes.DesignPath + Settings.Design + ".xml");
				IEnumerable<XElement> root = doc.Elements().Where(c => c.Name == "color");

				if (root != null && root.Count() > 0)
				{
					XElement colorElem = root.First();

					byte red = System.Convert.ToByte(colorElem.Attribute("r").Value);
					byte green = System.Convert.ToByte(colorElem.Attribute("g").Value);
					byte blue = System.Convert.ToByte(colorElem.Attribute("b").Value);

					System.Windows.Media.Color col = System.Windows.Media.Color.FromArgb(255, red, green, blue);
					Brush brush = new SolidColorBrush(col);

					this.TotalTextLabel.Foreground = brush;
					this.TodayTextLabel.Foreground = brush;
					this.SpeedTextLabel.Foreground = brush;

					this.TotalDistanceLabel.Foreground = brush;
					this.TodaysDistanceLabel.Foreground = brush;
					this.SpeedLabel.Foreground = brush;
				}
			}

			MainGrid.Background = ib;
		}

		/// <summary>
		/// A custom caption from Settings gets a colon appended. A null or empty caption falls back
		/// to the translated default, which already contains its colon.
		/// </summary>
		protected void updateTexts()
		{
			if (!string.IsNullOrEmpty(Settings.Text1))
				this.TotalTextLabel.Content = Settings.Text1 + ":";
			else
				this.TotalTextLabel.Content = Ash_Lang2.AshLangManager._("MouseTracer.Mainwindow.total", "Total:");

			if (!string.IsNullOrEmpty(Settings.Text2))
				this.TodayTextLabel.Content = Settings.Text2 + ":";
			else
				this.TodayTextLabel.Content = Ash_Lang2.AshLangManager._("MouseTracer.Mainwindow.today", "Today:");

			if (!string.IsNullOrEmpty(Settings.Text3))
				this.SpeedTextLabel.Content = Settings.Text3 + ":";
			else
				this.SpeedTextLabel.Content = Ash_Lang2.AshLangManager._("MouseTracer.Mainwindow.speed", "Speed:");

			IxveNo.IxveNoManager.SetProductLang(Settings.LanguageID.FullID);

		}

		/// <summary>
		/// The tray icon is made visible only once the window content has first been rendered.
		/// </summary>
		private void Window_ContentRendered(object sender, EventArgs e)
		{
			ShowTrayIcon(true);
		}

		private void updateValues()
		{
			// A drag sets updateWindowPosition, so the position is saved once, on the first
			// counting tick after the drag, and not on every move step.
			if (this.updateWindowPosition)
			{
				this.saveWindowPosition();
				this.updateWindowPosition = false;
			}

			Point curMousePos = MouseUtilities.GetMousePos();

			// When the previous sample is (0,0), which includes the cursor resting on the top-left
			// pixel, the tick only records the position, so no jump from the origin is counted.
			if (LastMousePos.X == 0 && LastMousePos.Y == 0)
			{
				LastMousePos = curMousePos;
				return;
			}

			double screenWidth = SystemParameters.PrimaryScreenWidth;
			double screenHeight = SystemParameters.PrimaryScreenHeight;
			
			// Pixels per centimetre is the screen diagonal in pixels divided by the monitor
			// diagonal, Settings.Monitor.Value in inches, converted to cm. Example: 1920x1080
			// gives about 2202.9 px, and on a 24 inch monitor that is 2202.9 / 60.96 ≈ 36.1 px/cm.
			double cornerDistance = Math.Sqrt(screenWidth * screenWidth + screenHeight * screenHeight); // in Pixel
			double pixelsPerCentimeter = cornerDistance / (Settings.Monitor.Value * 2.54);

			double xlen = curMousePos.X - LastMousePos.X;
			double ylen = curMousePos.Y - LastMousePos.Y;
			double moveLen = Math.Sqrt((xlen * xlen) + (ylen * ylen));
			// Pixels per tick times 10 gives pixels per second, dividing by px/cm gives cm/s, and
			// 0.036 turns cm/s into km/h. Example: 361 px in one tick at 36.1 px/cm is 100 cm/s,
			// which is 3.6 km/h.
			double speed = (moveLen * 10) / pixelsPerCentimeter * 0.036; // cm per second * 0.036 = km/h

			LastMousePos = curMousePos;

			// Period resets run before the step is added. A new month or year also zeroes the
			// smaller periods, so the step lands in counters that have just started.
			if (Lapse.DistanceToday.Key.Date != DateTime.Now.Date)
				Lapse.DistanceToday = new KeyValuePair<DateTime, double>(DateTime.Now.Date, 0);

			if (Lapse.DistanceThisMonth.Key.Month != DateTime.Now.Month)
			{
				Lapse.DistanceToday = new KeyValuePair<DateTime, double>(DateTime.Now.Date, 0);
				Lapse.DistanceThisMonth = new KeyValuePair<DateTime, double>(DateTime.Now.Date, 0);
			}

			if (Lapse.DistanceThisYear.Key.Year != DateTime.Now.Year)
			{
				Lapse.DistanceToday = new KeyValuePair<DateTime, double>(DateTime.Now.Date, 0);
				Lapse.DistanceThisMonth = new KeyValuePair<DateTime, double>(DateTime.Now.Date, 0);
				Lapse.DistanceThisYear = new KeyValuePair<DateTime, double>(DateTime.Now.Date, 0);
			}

			if (Lapse.TopSpeed < speed)
				Lapse.TopSpeed = speed;

			// Distances are kept in pixels. Each counter's key is moved to today's date, so a Top*
			// record carries the date on which it was last reached.
			Lapse.DistanceToday = new KeyValuePair<DateTime, double>(DateTime.Now.Date, Lapse.DistanceToday.Value + moveLen);
			Lapse.DistanceThisMonth = new KeyValuePair<DateTime, double>(DateTime.Now.Date, Lapse.DistanceThisMonth.Value + moveLen);
			Lapse.DistanceThisYear = new KeyValuePair<DateTime, double>(DateTime.Now.Date, Lapse.DistanceThisYear.Value + moveLen);

			if (Lapse.TopDistanceDay.Value < Lapse.DistanceToday.Value)
				Lapse.TopDistanceDay = Lapse.DistanceToday;

			if (Lapse.TopDistanceMonth.Value < Lapse.DistanceThisMonth.Value)
				Lapse.TopDistanceMonth = Lapse.DistanceThisMonth;

			if (Lapse.TopDistanceYear.Value < Lapse.DistanceThisYear.Value)
				Lapse.TopDistanceYear = Lapse.DistanceThisYear;

			Lapse.TotalDistance = Lapse.TotalDistance + moveLen;

			Lapse.UpdateLegend(DateTime.Now, Lapse.DistanceToday.Value);

			// Ticks come every 100 ms, so the seconds component of the elapsed time first exceeds
			// 5 about 6 seconds after the last save, and Lapse is written then.
			if ((DateTime.Now - LastSaved).Seconds > 5)
			{
				LastSaved = DateTime.Now;
				Lapse.Save();
			}

			// The distance labels convert the pixel counters into units; the speed is already in
			// km/h, and SpeedToString converts it only for imperial.
			TotalDistanceLabel.Content = Utilities.DistanceToString(Lapse.TotalDistance, Settings.Measurement, Settings.Monitor);
			TodaysDistanceLabel.Content = Utilities.DistanceToString(Lapse.DistanceToday.Value, Settings.Measurement, Settings.Monitor);
			SpeedLabel.Content = Utilities.SpeedToString(speed, Settings.Measurement);

			TachoControl.Speed = speed;
			TachoControl.MaxSpeedTotal = Lapse.TopSpeed;
		}

		/// <summary>
		/// The window follows the cursor with MoveOffset kept under it. LastMousePos is updated as
		/// well, so the movement made while dragging is not counted as distance when counting
		/// resumes.
		/// </summary>
		protected void updateMove()
		{
			Point curMousePos = MouseUtilities.GetMousePos();
			this.Left = curMousePos.X - MoveOffset.X;
			this.Top = curMousePos.Y - MoveOffset.Y;
			LastMousePos = curMousePos;

			this.updateWindowPosition = true;
			
		}

		protected bool updateWindowPosition = false;

		/// <summary>
		/// While a drag is active, the tick moves the window and skips counting.
		/// </summary>
		void dispatcherTimer_Tick(object sender, EventArgs e)
		{
			if (InMove)
				this.updateMove();
			else
				updateValues();
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			Application.Current.Shutdown();
		}

		/// <summary>
		/// Execute receives the same Settings and Lapse instances; when it returns true, the
		/// language, texts and design are applied again. Topmost is lifted while the dialog is
		/// open, and the blur is removed afterwards.
		/// </summary>
		private void SettingsButton_Click(object sender, RoutedEventArgs e)
		{
			SettingsWindow settingsWindow = new SettingsWindow();

			this.Effect = new System.Windows.Media.Effects.BlurEffect();

			Topmost = false;
			if (settingsWindow.Execute(Settings, Lapse))
			{
				Ash_Lang2.AshLangManager.CurrentLanguage = Settings.LanguageID;

				updateTexts();
				updateDesign();
			}

			this.dummyButton.Focus();

			Topmost = Settings.AlwaysOnTop;
			this.Effect = null;
		}

		/// <summary>
		/// A press in the top 20 units of the window starts a drag, as on a title bar. A press
		/// anywhere else opens a web target through IxveNo, and any error is shown in a message
		/// box.
		/// </summary>
		private void Window_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if(e.GetPosition(this).Y < 20)
			{
				InMove = true;

				MoveOffset = e.GetPosition(this);
			}
			else
			{
				try
				{
					IxveNo.IxveNoManager.OpenWebTargetInBrowser("links");
				}
				catch(Exception ex)
				{
					System.Windows.MessageBox.Show(ex.Message);
				}
			}
		}

		private void Window_MouseUp(object sender, MouseButtonEventArgs e)
		{
			InMove = false;
		}

		private void Window_MouseMove(object sender, MouseEventArgs e)
		{
			if (InMove)
				this.updateMove();
		}

		private void Window_MouseLeave(object sender, MouseEventArgs e)
		{
			InMove = false;
		}

		/// <summary>
		/// A coordinate of 5000 or more in either direction is not stored, and the previous value
		/// is kept. Stored values are truncated to whole numbers before the Settings object is
		/// saved.
		/// </summary>
		private void saveWindowPosition()
		{
			if (Math.Abs(Left) < 5000)
				Settings.Left = (int)this.Left;
			if (Math.Abs(Top) < 5000)
				Settings.Top = (int)this.Top;

			Settings.Save();
		}

		private void Window_Closed(object sender, EventArgs e)
		{
			this.saveWindowPosition();
		}

		/// <summary>
		/// Disposing the tray icon removes it from the tray. Setting the field to null lets
		/// ShowTrayIcon and Window_StateChanged skip it afterwards.
		/// </summary>
		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			Lapse.Save();

			if (notifyIcon != null)
			{
				notifyIcon.Dispose();
				notifyIcon = null;
			}
		}

		/// <summary>
		/// A minimized window is hidden, so the tray icon is the only way back, and the balloon
		/// asks for 2000 ms.
		/// </summary>
		private void Window_StateChanged(object sender, EventArgs e)
		{
			if (this.WindowState == System.Windows.WindowState.Minimized)
			{
				this.Hide();

				if(notifyIcon != null)
					notifyIcon.ShowBalloonTip(2000);
			}
		}

		private void ShowTrayIcon(Boolean show)
		{
			if (notifyIcon != null)
				this.notifyIcon.Visible = show;
		}

		private void CheckTrayIcon()
		{
		}

		private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			this.CheckTrayIcon();
		}

		private void MinimizeButton_Click(object sender, RoutedEventArgs e)
		{
			this.WindowState = System.Windows.WindowState.Minimized;
		}

		/// <summary>
		/// Activated fires each time the window gains focus; this flag runs the setup below only on
		/// the first activation.
		/// </summary>
		protected bool inited = false;

		private void Window_Activated(object sender, EventArgs e)
		{
			if (inited)
				return;

			inited = true;

			// IxveNo is given the product data and registry locations before StartAllChecks; when
			// the checks return false, the application shuts down.
			IxveNo.IxveNoManager.SetBaseFolder(System.Windows.Forms.Application.StartupPath);
			IxveNo.IxveNoManager.SetProductID(Codeman.ProductNumber);
			IxveNo.IxveNoManager.SetProductVersion(Codeman.VersionShort);
			IxveNo.IxveNoManager.SetProductName(Codeman.ApplicationName);
			IxveNo.IxveNoManager.SetProductLang(Settings.LanguageID.FullID);
			IxveNo.IxveNoManager.SetRegistryKey(IxveNo.IxveNo2.HKEY_LOCAL_MACHINE, string.Format("{0}\\ixveno", Codeman.WindowsRegistryKey));
			IxveNo.IxveNoManager.SetUserRegistryKey(IxveNo.IxveNo2.HKEY_CURRENT_USER, string.Format("{0}\\ixveno", Codeman.WindowsRegistryKey));
			IxveNo.IxveNoManager.SetRegisterRegistryKey(IxveNo.IxveNo2.HKEY_CURRENT_USER, "Software\\Microsoft");
			IxveNo.IxveNoManager.SetSystemRegistryKey(IxveNo.IxveNo2.HKEY_CURRENT_USER, string.Format("{0}\\ixveno", Codeman.WindowsRegistryKey));
			IxveNo.IxveNoManager.InitRegistrationManager(RegistryAccess.Secret, RegistryAccess.KeyVersion, RegistryAccess.KeyID, RegistryAccess.Val1, RegistryAccess.Val2, RegistryAccess.Val3);

			if (!IxveNo.IxveNoManager.StartAllChecks(IntPtr.Zero))
				Application.Current.Shutdown();
		}

		private void Window_Unloaded(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// The tool-window style is ORed into the existing extended styles, so the other styles are
		/// kept and the window stays out of the taskbar and the Alt+Tab list.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			int windowStyles = GetWindowLong(new System.Windows.Interop.WindowInteropHelper(this).Handle, GWL_EXSTYLE);
			SetWindowLong(new System.Windows.Interop.WindowInteropHelper(this).Handle, GWL_EXSTYLE, windowStyles | WS_EX_TOOLWINDOW);
		}

		private void Window_Initialized(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Opens a fixed web page with the system's default handler; any failure is shown in a
		/// message box.
		/// </summary>
		private void FacebookButton_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				System.Diagnostics.Process.Start("https://www.facebook.com/Pelmerel");
			}
			catch (Exception ex)
			{
				System.Windows.MessageBox.Show(ex.Message);
			}
		}
	}
}
