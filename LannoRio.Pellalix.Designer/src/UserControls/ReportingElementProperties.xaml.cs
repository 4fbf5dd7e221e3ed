/*
 * Holds the editing controls for a reporting element. The constructor fills the element-type combo
 * box with the entries of the ReportingElementType enumeration and preselects the first.
 */
using Pellalix;
using Pellalix.Common.Utilities;
using LannoRio.Pellalix.Engine.General;
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for ReportingElementProperties.xaml
    /// </summary>
    public partial class ReportingElementProperties : UserControl
    {
        public ReportingElementProperties()
        {
            InitializeComponent();
            cboElementType.ItemsSource = Utilities.EnumToList<global::Pellalix.Common.ReportingElementType>();
            // Index 0 picks the first entry in list order, so the combo box opens with a selection
            // instead of being blank.
            cboElementType.SelectedIndex = 0;
            
        }
    }
 }
