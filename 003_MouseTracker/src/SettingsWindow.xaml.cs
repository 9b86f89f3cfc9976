/*
 * A modal WPF dialog that shows mouse-distance statistics and lets the user edit tracker settings.
 * The constructor gives every label its localized text, each lookup passing a key and an English
 * fallback, and fills the design and language lists. Execute is the entry point: it fills the
 * statistics labels and the daily-distance chart from a Lapse, adds the monitors, copies the
 * settings into the controls, builds the news-channel toggles and opens the dialog. Only when the
 * user confirms with OK does save write the controls back into Settings, persist them and then
 * apply any changed channel states.
 */
namespace MouseTracker {
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;


    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window {
        /// <summary>
        /// Sets up the text and the design and language lists only; nothing here reads a Settings
        /// object, which Execute supplies later.
        /// </summary>
        public SettingsWindow() {
            this.InitializeComponent();
            this.DesignLabel.Content = Ash_Lang2.AshLangManager._("MouseTracer.SettingsWindow.Design", "Design:");

            this.MonitorLabel.Content = Ash_Lang2.AshLangManager._("MouseTracer.SettingsWindow.Monitor", "Monitor:");
            this.TextsLabel.Content = Ash_Lang2.AshLangManager._("MouseTracer.SettingsWindow.Texts", "Texts:");
            this.Line1Label.Content = Ash_Lang2.AshLangManager._("MouseTracer.SettingsWindow.Line1", "1. Line:");
            this.Line2Label.Content = Ash_Lang2.AshLangManager._("MouseTracer.SettingsWindow.Line2", "2. Line:");
            this.Line3Label.Content = Ash_Lang2.AshLangManager._("MouseTracer.SettingsWindow.Line3", "3. Line:");
            this.OkButton.Content = Ash_Lang2.AshLangManager._("MouseTracer.SettingsWindow.Ok", "OK");
            this.AbortButton.Content = Ash_Lang2.AshLangManager._("MouseTracer.SettingsWindow.Abort", "Abort");

            this.CultureLabel.Content = Ash_Lang2.AshLangManager._("MouseTracer.SettingsWindow.Language", "Language");

            this.MeasureLabel.Content = Ash_Lang2.AshLangManager._("MouseTracer.SettingsWindow.Measurement", "Measurement:");
            this.MetricRadioButton.Content = Ash_Lang2.AshLangManager._("MouseTracer.SettingsWindow.Metric", "Metric");
            this.ImperialRadioButton.Content = Ash_Lang2.AshLangManager._("MouseTracer.SettingsWindow.Imperial", "Imperial");

            this.SettingsTab.Header = Ash_Lang2.AshLangManager._("MouseTracer.SettingsWindow.SettingsTab", "Settings");
            this.TextsTab.Header = Ash_Lang2.AshLangManager._("MouseTracer.SettingsWindow.TextsTab", "Texts");
            // The Texts tab is hidden in every case, though its text boxes are still loaded and
            // saved.
            this.TextsTab.Visibility = System.Windows.Visibility.Hidden;
                
            this.StatisticsTab.Header = Ash_Lang2.AshLangManager._("MouseTracer.SettingsWindow.StatisticsTab", "Statistics");

            this.AlwaysOnTopCheckBox.Content = Ash_Lang2.AshLangManager._("MouseTracer.SettingsWindow.AlwaysOnTopCheckBox", "Stay always on top");

            this.TopSpeedTextLabel.Content = Ash_Lang2.AshLangManager._("MouseTracer.SettingsWindow.TopSpeed", "Top Speed:");
            this.DistanceThisMonthTextLabel.Content = Ash_Lang2.AshLangManager._("MouseTracer.SettingsWindow.DistanceThisMonth", "Distance this Month:");
            this.DistanceThisYearTextLabel.Content = Ash_Lang2.AshLangManager._("MouseTracer.SettingsWindow.DistanceThisYear", "Distance this Year:");
            this.DistanceToDayTextLabel.Content = Ash_Lang2.AshLangManager._("MouseTracer.SettingsWindow.DistanceToday", "Distance today:");
            this.TopDistanceThisYearTextLabel.Content = Ash_Lang2.AshLangManager._("MouseTracer.SettingsWindow.TopDistanceThisYear", "Top distance year:");
            this.TopDistanceThisMonthTextLabel.Content = Ash_Lang2.AshLangManager._("MouseTracer.SettingsWindow.TopDistanceThisMonth", "Top distance month:");
            this.TopDistanceToDayTextLabel.Content = Ash_Lang2.AshLangManager._("MouseTracer.SettingsWindow.TopDistanceToday", "Top distance day:");

            this.ChannelsTab.Header = Ash_Lang2.AshLangManager._("MouseTracer.SettingsWindow.ChannelsTab", "Newschannels");

            this.InStartupCheckBox.Content = Ash_Lang2.AshLangManager._("MouseTracer.SettingsWindow.InStartup", "Automatically start with windows");
            this.OthersLabel.Content = Ash_Lang2.AshLangManager._("MouseTracer.SettingsWindow.Others", "Miscellaneous");

            this.Title = Ash_Lang2.AshLangManager._("MouseTracer.SettingsWindow.Label", "Settings/Statistics");


                // Each PNG in the design folder becomes one entry, stored under its name without
                // extension, so "blue.png" is kept as "blue". The translation key uses the full
                // name, "MouseTracer.file.blue.png", and falls back to "blue".
                foreach(String fileName in System.IO.Directory.EnumerateFiles(MouseTracker.Classes.Pathes.DesignPath, "*.png")) {
                    System.IO.FileInfo fi = new System.IO.FileInfo(fileName);
                    String file = fi.Name.Replace(fi.Extension, "");
                    this.DesignComboBox.Items.Add(new DesignItem(file, Ash_Lang2.AshLangManager._("MouseTracer.file." + fi.Name, file)));
                }

                for (int i = 0; i < Ash_Lang2.AshLangManager.GetLanguageCount("MouseTracer"); i++) {
                    this.LanguageCombobox.Items.Add(new CultureItem(Ash_Lang2.AshLangManager.GetLanguageFile("MouseTracer", i)));
                }

                // Sorting by the DisplayName property orders the languages alphabetically as
                // shown; Refresh makes the sort take effect on items already added.
                this.LanguageCombobox.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("DisplayName", System.ComponentModel.ListSortDirection.Ascending));
                this.LanguageCombobox.Items.Refresh();
            
        }

        /// <summary>
        /// Adds one ChannelControl per channel whose settings may be changed, carrying its ID,
        /// description, hint and current enabled state. Channels that disallow settings are
        /// skipped, and if none remain the whole Newschannels tab is hidden.
        /// </summary>
        private void populateChannels() {
            int count =0;
            for (int i = 0; i<IxveNo.IxveNoManager.ChannelsGetCount(); i++)
            {
                String ID = IxveNo.IxveNoManager.ChannelsGetID(i);

                if (!IxveNo.IxveNoManager.ChannelsSettingsAllowed(ID))
                    continue;

                String hint = IxveNo.IxveNoManager.ChannelsGetHint(ID);
                String descr = IxveNo.IxveNoManager.ChannelsGetDescription(ID);

                ChannelControl cc = new ChannelControl();
                cc.ID = ID;
                cc.Description = descr;
                cc.Hint = hint;
                cc.Enabled = IxveNo.IxveNoManager.ChannelsGetEnabled(ID);
                this.ChannelsContainer.Children.Add(cc);

                count++;
            }

            if (count == 0)
                this.ChannelsTab.Visibility = System.Windows.Visibility.Hidden;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {

        }

        private void AbortButton_Click(object sender, RoutedEventArgs e) {
            // Assigning DialogResult closes the modal window and becomes the value ShowDialog
            // returns in Execute; false means save is skipped.
            this.DialogResult = false;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e) {
            this.DialogResult = true;
        }

        /// <summary>
        /// Shows a preview of the chosen design. With no selection the previous image stays. The
        /// path is built by plain concatenation with no separator added, the same way the
        /// constructor found the file.
        /// </summary>
        protected void updateDesigns() {
            DesignItem sel = (DesignComboBox.SelectedItem as DesignItem);
            if (sel == null)
                return;

            designImage.Source = new BitmapImage(new Uri(Classes.Pathes.DesignPath + sel.Filename + ".png", UriKind.Absolute));
        }

        /// <summary>
        /// Copies stored values into the controls. Each list is searched for an entry equal by
        /// value, not by reference; when none matches, that list keeps no selection and save later
        /// leaves the stored value alone.
        /// </summary>
        protected void load(Settings settings) {
            foreach (Object obj in MonitorCombobox.Items) {
                // The monitor list must already be filled, which Execute does before calling load.
                Monitor mon = (obj as Monitor);
                if (mon.Value == settings.Monitor.Value) {
                    MonitorCombobox.SelectedItem = obj;
                    break;
                }
            }

            foreach (Object obj in this.LanguageCombobox.Items) {
                if (settings.LanguageID.FullID == (obj as CultureItem).LanguageID.FullID) {
                    this.LanguageCombobox.SelectedItem = obj;
                    break;
                }
            }

            foreach (Object obj in DesignComboBox.Items) {
                if (settings.Design == (obj as DesignItem).Filename) {
                    DesignComboBox.SelectedItem= obj;
                    break;
                }
            }
            Text1TextBox.Text = settings.Text1;
            Text2TextBox.Text = settings.Text2;
            Text3TextBox.Text = settings.Text3;





            this.AlwaysOnTopCheckBox.IsChecked = settings.AlwaysOnTop;
            this.InStartupCheckBox.IsChecked = settings.InStartUp;

            // Each button is set separately, so a Measurement that is neither Metric nor Imperial
            // leaves both unchecked, and save then stores Metric.
            this.MetricRadioButton.IsChecked = settings.Measurement == Settings.Measure.Metric;
            this.ImperialRadioButton.IsChecked = settings.Measurement == Settings.Measure.Imperial;
        }

        protected void save(Settings settings) {
            // A stored monitor, language or design that load found no entry for stays as it is.
            if (MonitorCombobox.SelectedItem != null)
                settings.Monitor = MonitorCombobox.SelectedItem as Monitor;
            if (LanguageCombobox.SelectedItem != null)
                settings.LanguageID = (LanguageCombobox.SelectedItem as CultureItem).LanguageID;
            if (DesignComboBox.SelectedItem != null)
                settings.Design = (DesignComboBox.SelectedItem as DesignItem).Filename;
            settings.Text1 = Text1TextBox.Text;
            settings.Text2 = Text2TextBox.Text;
            settings.Text3 = Text3TextBox.Text;
            settings.InStartUp = (bool)InStartupCheckBox.IsChecked;
            // An indeterminate checkbox state (null) counts as not on top.
            settings.AlwaysOnTop = this.AlwaysOnTopCheckBox.IsChecked.HasValue && this.AlwaysOnTopCheckBox.IsChecked.Value;

            // Metric is the default for anything but a checked Imperial button.
            settings.Measurement = ImperialRadioButton.IsChecked == true ? Settings.Measure.Imperial : Settings.Measure.Metric;
            // Settings are saved before the channel states are applied. Channel states are kept by
            // IxveNoManager, not in settings.
            settings.Save();

            // Only channels whose state differs from the manager's current value are written back,
            // so unchanged channels cause no call.
            foreach (Object obj in this.ChannelsContainer.Children)
            {
                ChannelControl cc = obj as ChannelControl;

                if (IxveNo.IxveNoManager.ChannelsGetEnabled(cc.ID) != cc.Enabled) {
                    IxveNo.IxveNoManager.ChannelsEnable(cc.ID , cc.Enabled);
                }
            }
        }

        /// <summary>
        /// Returns true only when the dialog was closed with OK, in which case the settings have
        /// already been saved and channel states applied.
        /// </summary>
        public bool Execute(Settings settings, Lapse lapse){

            // Speeds and distances are formatted in the stored unit; distances also take the
            // stored monitor into account.
            this.TopSpeedLabel.Content = Utilities.SpeedToString(lapse.TopSpeed, settings.Measurement);

            this.DistanceThisYearLabel.Content = Utilities.DistanceToString(lapse.DistanceThisYear.Value, settings.Measurement, settings.Monitor);
            this.DistanceThisMonthLabel.Content = Utilities.DistanceToString(lapse.DistanceThisMonth.Value, settings.Measurement, settings.Monitor);
            this.DistanceTodayLabel.Content = Utilities.DistanceToString(lapse.DistanceToday.Value, settings.Measurement, settings.Monitor);

            // Each record shows its period and its distance: the year alone, the month name with
            // year, or the short date, all formatted by the current culture, followed by the
            // distance in brackets.
            this.TopDistanceThisYearLabel.Content = lapse.TopDistanceYear.Key.Year + " (" + Utilities.DistanceToString(lapse.TopDistanceYear.Value, settings.Measurement, settings.Monitor) + ")";
            this.TopDistanceThisMonthLabel.Content = lapse.TopDistanceMonth.Key.Date.ToString("MMMM yyyy") + " (" + Utilities.DistanceToString(lapse.TopDistanceMonth.Value, settings.Measurement, settings.Monitor) + ")";
            this.TopDistanceTodayLabel.Content = lapse.TopDistanceDay.Key.ToShortDateString() + " (" + Utilities.DistanceToString(lapse.TopDistanceDay.Value, settings.Measurement, settings.Monitor) + ")";

            // The %MEASURE% placeholder is replaced by the translated word for Feet or Meters; for
            // any other Measure value it stays in the title as written.
            String distAxis = Ash_Lang2.AshLangManager._("MouseTracer.SettingsWindow.DistanceAxis", "Distance per Day in %MEASURE%");

            switch (settings.Measurement) {
                case Settings.Measure.Imperial:
                    distAxis = distAxis.Replace("%MEASURE%", Ash_Lang2.AshLangManager._("MouseTracer.SettingsWindow.Feet", "Feet"));
                    break;

                case Settings.Measure.Metric:
                    distAxis = distAxis.Replace("%MEASURE%", Ash_Lang2.AshLangManager._("MouseTracer.SettingsWindow.Meters", "Meters"));
                    break;

            }

            this.DistanceAxis.Title = distAxis;

            // The series reads each point's Key as the x value and its Value as the y value,
            // matching the key-value pairs built below.
            System.Windows.Controls.DataVisualization.Charting.LineSeries lsd = new System.Windows.Controls.DataVisualization.Charting.LineSeries();
            lsd.DependentValuePath = "Value";
            lsd.IndependentValuePath = "Key";

            List<KeyValuePair<String, int>> kvl = new List<KeyValuePair<string, int>>();

            foreach (KeyValuePair<DateTime, double> dt in lapse.Legend) {

                // The format receives the day as {0} and the month as {1}, so the default
                // "{1}-{0}" turns day 5 of month 3 into "3-5"; a translation may reorder them.
                // Distances are converted for the monitor and cut to a whole number, so 12.9 is
                // plotted as 12.
                kvl.Add(new KeyValuePair<String, int>(
                    String.Format(Ash_Lang2.AshLangManager._("MouseTracer.SettingsWindow.ShortDate", "{1}-{0}"), dt.Key.Date.Day, dt.Key.Date.Month),
                    (int)Utilities.DistanceToMonitor( dt.Value, settings.Measurement, settings.Monitor)));
            }

            lsd.ItemsSource = kvl;

            this.chart1.Series.Add(lsd);

            // Monitors are added here rather than in the constructor, but they must come before
            // load so it can select the stored one.
            foreach (Monitor mon in Monitor.GetList()) {
                this.MonitorCombobox.Items.Add(mon);
            }

            // load must run before updateDesigns, because the preview depends on the design
            // selection that load sets.
            load(settings);
            updateDesigns();
            populateChannels();
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            // ShowDialog blocks until the window closes and returns the DialogResult set by the OK
            // or Abort handlers.
            bool ret = (bool)this.ShowDialog();
            if (ret)
                save(settings);
            return ret;
        }

        /// <summary>
        /// Keeps the preview image in step with the selected design, including the selection that
        /// load makes.
        /// </summary>
        private void DesignComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            updateDesigns();
        }




    }
}
