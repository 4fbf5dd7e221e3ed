/*
 * Links the print-logo checkbox to the bound print settings: checking it creates an empty
 * ReportGraphic logo when none exists and opens and enables the logo expander, and unchecking it
 * removes the logo and closes and disables the expander.
 */
using System.Windows;
using System.Windows.Controls;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using Pellalix.Common.Utilities;

namespace LannoRio.Pellalix.Designer.UserControls;

/// <summary>
/// Interaction logic for PrintProperties
/// </summary>
public partial class PrintProperties : UserControl
{
	public PrintProperties()
	{
		InitializeComponent();
		cboPageOrientation.ItemsSource =
			Utilities.EnumToList<PageOrientation>();
	}

	private void cbUsePrintLogo_Checked(object sender, RoutedEventArgs e)
	{
		// The engine type is fully qualified because this control class is also named
		// PrintProperties.
		var printProperties = this.DataContext as LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities.PrintProperties;

		if (printProperties is null)
		{
			return;
		}

		// The handler reads the box's current state, so one method covers both states; an
		// indeterminate (null) state counts as unchecked.
		if (cbUsePrintLogo.IsChecked.GetValueOrDefault())
		{
			// An existing logo is kept, so re-checking does not discard its settings.
			if (printProperties.PrintLogo == null)
			{
				printProperties.PrintLogo = new ReportGraphic();
			}

			exPrintLogoExpander.IsExpanded = true;
			exPrintLogoExpander.IsEnabled = true;
		}
		else
		{
			if (printProperties.PrintLogo != null)
			{
				printProperties.PrintLogo =
					null;
			}

			exPrintLogoExpander.IsExpanded = false;
			exPrintLogoExpander.IsEnabled = false;
		}
	}
}
