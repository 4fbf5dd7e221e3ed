/*
 * Edits the FilterId customization of an element node in a dialog. The constructor takes the
 * node's id and its Customizations collection. On load, the embedded Customizer is bound to the
 * filter that the current provider returns for that id, and the combo box is preselected from any
 * existing FilterId pair. OK assigns a new collection to Customizations that holds at most the
 * FilterId pair, so the node's own collection object is not altered. The caller reads
 * Customizations after a true dialog result.
 */
using LannoRio.Pellalix.Engine.ElementDependencies;
using LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.Common
{
    /// <summary>
    /// Interaction logic for FilterCustomizerWindow.xaml
    /// </summary>
    public partial class FilterCustomizerWindow : Window
    {
        private string _id;
        private bool _readOnly;
        public global::Pellalix.Common.Collections.ObservableCollectionEx<CustomizationPair> Customizations { get; set; }

        public FilterCustomizerWindow(PellalixElementNode node, bool readOnly = false)
        {
            _id = node.Id;
            Customizations = node.Customizations;
            this._readOnly = readOnly;
            this.InitializeComponent();
            // Customizer exists only after InitializeComponent, so the read-only flag is applied
            // afterwards.
            this.Customizer.ReadOnly = this._readOnly;
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            App app = Application.Current as App;
            if (app == null || app.MainShell == null)
            {
                // With no running App or main shell, the customizer is left unbound and nothing is
                // preselected.
                return;
            }

            this.Customizer.DataContext = app.MainShell.CurrentProvider.GetFilter(_id);

            foreach (var cust in Customizations)
            {
                // SingleOrDefault throws if the collection holds more than one FilterId pair; an
                // empty collection skips the loop, and nothing is preselected.
                var filterCustomization = Customizations.SingleOrDefault(x => x.Name.Equals("FilterId"));
                if (filterCustomization != null)
                {
                    this.Customizer.cboFilters.SelectedValue = filterCustomization.Value;
                }
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // All earlier pairs are dropped here, so only FilterId can survive an OK.
            this.Customizations = new global::Pellalix.Common.Collections.ObservableCollectionEx<CustomizationPair>();
            if (this.Customizer.cboFilters.SelectedValue != null)
            {
                    // The selected value is stored as text through ToString.
                    this.Customizations
                        .Add(new CustomizationPair() { Name = "FilterId", Value = this.Customizer.cboFilters.SelectedValue.ToString() });
            }
            else
            {
                foreach (var cust in Customizations.Where(x => x.Name.Equals("FilterId")).ToList())
                {

                    this.Customizations.Remove(cust);
                }
            }
            this.DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }


    }
}
