/*
 * Lets the user pick or type a display format string and keeps the control's DataContext equal to
 * the current text, so whatever reads the DataContext gets the chosen value. The combo box is
 * filled with seven fixed entries. Picking an entry or typing text writes the value back to
 * DataContext. A DataContext that is a string is pushed into the combo box text. Each text change
 * also works out whether the text is a custom format not in the list, and exposes that as a
 * bindable flag.
 */
using Microsoft.Extensions.Logging;
using Pellalix.Common.Logging;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.CommonControls
{
	/// <summary>
	/// Interaction logic for FormatStringControl.xaml
	/// </summary>
	public partial class FormatStringControl : UserControl
	{
		/// <summary>
		/// Defaults to false. The text handler sets it to true only when the text is non-empty and
		/// matches none of the seven listed entries.
		/// </summary>
		public static readonly DependencyProperty SelectedFormatStringIsNotPredefinedProperty = DependencyProperty.Register("SelectedFormatStringIsNotPredefined", typeof(bool), typeof(FormatStringControl), new PropertyMetadata(false));
		public bool SelectedFormatStringIsNotPredefined
		{
			get { return (bool)GetValue(SelectedFormatStringIsNotPredefinedProperty); }
			set { SetValue(SelectedFormatStringIsNotPredefinedProperty, value); }
		}

		private ILogger log = Logging.LoggerFactory.CreateLogger<FormatStringControl>();

		public FormatStringControl()
		{
			InitializeComponent();

			cboFormatString.ItemsSource = new List<ComboBoxItem>()
			{
				new ComboBoxItem() { Text = "0,0", Tooltip = "Number with thousand separator and 0 decimals." },
				new ComboBoxItem() { Text = "0,0.0", Tooltip = "Number with thousand separator and 1 decimal."  },
				new ComboBoxItem() { Text = "$0,0.00", Tooltip = "Currency with thousand separator and 2 decimals." },
				new ComboBoxItem() { Text = "0%", Tooltip = "Percentage." },
				new ComboBoxItem() { Text = "0'", Tooltip = "Number with thousand abbreviation." },
				new ComboBoxItem() { Text = "dateonly", Tooltip = "Datetime column, returns date only." },
				new ComboBoxItem() { Text = "timeonly", Tooltip = "Datetime column, returns time only." }
			};
		}

		private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// A DataContext that is not a string is ignored, so the combo box keeps its previous
			// text.
			if(this.DataContext is string)
			cboFormatString.Text = this.DataContext as string;
		}

		private void cboFormatString_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// SelectedValue is null when the selection is cleared; in that case DataContext stays
			// unchanged.
			ComboBoxItem item = cboFormatString.SelectedValue as ComboBoxItem;
			if (item != null)
				this.DataContext = item.Text;
		}

		private void cboFormatString_TextChanged(object sender, TextChangedEventArgs e)
		{
			// DataContext is set before the check, so it takes every typed value, including an
			// empty string.
			this.DataContext = cboFormatString.Text;

			// These literals must stay in step with the constructor's list. For example, "0.00"
			// sets the flag to true, while "0%" or an empty box sets it to false.
			if(cboFormatString.Text != string.Empty &&
				cboFormatString.Text != "0,0" &&
				cboFormatString.Text != "0,0.0" &&
				cboFormatString.Text != "$0,0.00" &&
				cboFormatString.Text != "0%" &&
				cboFormatString.Text != "0'" &&
				cboFormatString.Text != "dateonly" &&
				cboFormatString.Text != "timeonly")
			{
				SelectedFormatStringIsNotPredefined = true;
				return;
			}

			SelectedFormatStringIsNotPredefined = false;
		}

		private void btnFormatHelp_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// UseShellExecute lets the shell open the address with the default handler; a
				// launch failure is only logged.
				System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("http://numeraljs.com/") { UseShellExecute = true });
			}
			catch (Exception ex)
			{
				log.LogError(ex, string.Empty);
			}
		}
	}

	/// <summary>
	/// Item type for the format list. ToString returns Text so the editable combo box shows the
	/// format string rather than the type name.
	/// </summary>
	public class ComboBoxItem
	{
		public string Text { get; set; }
		public string Tooltip { get; set; }
		public override string ToString()
		{
			return Text;
		}
	}
}
