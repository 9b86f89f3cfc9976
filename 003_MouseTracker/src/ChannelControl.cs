using System.Windows;
using System.Windows.Controls;

namespace MouseTracker
{
	/// <summary>
	/// One news channel in the settings dialog: a check box with the description, the hint as
	/// tooltip; Enabled reads the box back.
	/// </summary>
	public class ChannelControl : UserControl
	{
		private CheckBox checkBox = new CheckBox();

		public ChannelControl()
		{
			checkBox.Margin = new Thickness(8, 4, 8, 4);
			this.Content = checkBox;
		}

		public string ID { get; set; }

		public string Description
		{
			get { return checkBox.Content as string; }
			set { checkBox.Content = value; }
		}

		public string Hint
		{
			get { return checkBox.ToolTip as string; }
			set { checkBox.ToolTip = value; }
		}

		public bool Enabled
		{
			get { return checkBox.IsChecked == true; }
			set { checkBox.IsChecked = value; }
		}
	}
}
