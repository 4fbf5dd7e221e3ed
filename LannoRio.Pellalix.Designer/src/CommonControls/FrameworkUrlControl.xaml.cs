/*
 * Edits a server address, offers previously used servers from the user configuration, and saves
 * the current one back. The used-server list is read and sorted once, at construction.
 * SaveToConfig stores the server under a key built from the given server type, appends it to the
 * list if it is new, and writes the configuration file. Removing an entry through its button only
 * changes the in-memory list until the next save. Each change of Server raises ServerChanged.
 */
using Microsoft.Extensions.Logging;
using Pellalix.Common.Configuration;
using Pellalix.Common.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.CommonControls
{
	/// <summary>
	/// Interaction logic for FrameworkUrlControl.xaml
	/// </summary>
	public partial class FrameworkUrlControl : UserControl
	{
		public event EventHandler ServerChanged;
		public static readonly DependencyProperty ServerProperty = DependencyProperty.Register("Server", typeof(string), typeof(FrameworkUrlControl), new PropertyMetadata(string.Empty, propertyChangedCallback: propertyChangedCallback));
		public string Server
		{
			get { return (string)GetValue(ServerProperty); }
			set { SetValue(ServerProperty, value); }
		}

		/// <summary>
		/// Registered as the Server property's change callback, so it runs on every value change;
		/// it assumes d is a FrameworkUrlControl.
		/// </summary>
		private static void propertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = d as FrameworkUrlControl;
			control.ServerChanged?.Invoke(control, EventArgs.Empty);
		}

		public static readonly DependencyProperty LockedProperty = DependencyProperty.Register("Locked", typeof(bool), typeof(FrameworkUrlControl), new PropertyMetadata(false));
		public bool Locked
		{
			get { return (bool)GetValue(LockedProperty); }
			set { SetValue(LockedProperty, value); }
		}

		private ILogger log = Logging.LoggerFactory.CreateLogger<FrameworkUrlControl>();
		private List<string> _servers = new List<string>();

		public FrameworkUrlControl()
		{
			InitializeComponent();
			// The sorted copy is both shown and later saved, so servers added afterwards by
			// SaveToConfig are appended at the end rather than in sorted order.
			_servers = ConfigurationFile.GetSettingList(Source.UserConfiguration, "LannoRio.Pellalix.Server.UsedServers").OrderBy(x => x).ToList();
			cboUrl.ItemsSource = _servers;
		}

		public void SaveToConfig(string lastServerType)
		{
			// Does nothing when Server is blank or whitespace, so no empty entry is ever stored.
			if (_servers != null && !string.IsNullOrWhiteSpace(Server))
			{
				ConfigurationFile.UpdateSetting(Source.UserConfiguration, "LannoRio.Pellalix.Server." + lastServerType, Server);
				// List.Contains compares case-sensitively, so addresses that differ only in case
				// count as different entries.
				if (!_servers.Contains(Server))
					_servers.Add(Server);
				// If the list update fails, the error is logged and the file is still written.
				if (!ConfigurationFile.UpdateSettingList(Source.UserConfiguration, "LannoRio.Pellalix.Server.UsedServers", "Server", _servers))
					log.LogError("An error occurred during the save of the used servers.");
				try
				{
					ConfigurationFile.WriteConfiguration(Source.UserConfiguration);
				}
				catch
				{
					log.LogError("An error occurred during the save of the used servers.");
				}
			}
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			// Each remove button carries its server string in Tag.
			var srv = (sender as Button).Tag as string;
			if (!string.IsNullOrWhiteSpace(srv))
			{
				_servers.Remove(srv);
				// Reassigning the same list instance does not rebuild the view, so Items.Refresh
				// is needed to show the removal.
				cboUrl.ItemsSource = _servers;
				cboUrl.Items.Refresh();
			}
		}

		private void CboUrl_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Return)
			{
				// Pushes the typed text to the bound source when Return is pressed, instead of
				// waiting for focus to leave.
				var binding = cboUrl.GetBindingExpression(ComboBox.TextProperty);
				if (binding != null)
					binding.UpdateSource();
			}
		}

		private void Image_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Clicking the image clears Locked; nothing in this control sets it back to true.
			Locked = false;
		}
	}
}
