/*
 * Shows the properties of a DaxDefinitionValue and lets the user add it to the query. The
 * ViewModel dependency property is forwarded to the embedded daxQueryMeasurePropertiesControl
 * whenever it changes. DocTypeName is recomputed on each data-context change by looking up the
 * value's DocTypeId in the main shell's doc type list. The button passes the current value to the
 * view model's ConvertMeasureToQueryMeasureAndAddToQueryMembers.
 */
using LannoRio.Pellalix.Designer;
using LannoRio.Pellalix.Designer.Common;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Query.State.Dax;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Pellalix.Designer.Modules.DaxQueryBuilderV2
{
    /// <summary>
    /// Interaction logic for DaxDefinitionValuePropertyControlV2.xaml
    /// </summary>
    public partial class DaxDefinitionValuePropertyControlV2 : UserControl
    {
        /// <summary>
        /// Each new view model is pushed by the callback to the embedded measure properties
        /// control, so both controls work on the same instance.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(nameof(ViewModel), typeof(DaxQueryBuilderViewModelV2), typeof(DaxDefinitionValuePropertyControlV2), new PropertyMetadata(default(DaxQueryBuilderViewModelV2), ViewModelPropertyChangedCallback));

        /// <summary>
        /// Defaults to "None", the same text set when the data context carries no doc type id.
        /// </summary>
        public static readonly DependencyProperty DocTypeNameProperty = DependencyProperty.Register(nameof(DocTypeName), typeof(string), typeof(DaxDefinitionValuePropertyControlV2), new PropertyMetadata("None"));

        public DaxQueryBuilderViewModelV2 ViewModel
        {
            get { return (DaxQueryBuilderViewModelV2)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }
        private static void ViewModelPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as DaxDefinitionValuePropertyControlV2;
            if (control != null)
            {
                control.daxQueryMeasurePropertiesControl.ViewModel = control.ViewModel;
            }
        }

        public string DocTypeName
        {
            get { return (string)GetValue(DocTypeNameProperty); }
            set { SetValue(DocTypeNameProperty, value); }
        }

        public DaxDefinitionValuePropertyControlV2()
        {
            InitializeComponent();
        }

        private void me_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a DaxDefinitionValue with a non-blank DocTypeId triggers a lookup; every other
            // data context, including null, resets the name to "None".
            if (this.DataContext is DaxDefinitionValue && !string.IsNullOrWhiteSpace((this.DataContext as DaxDefinitionValue).DocTypeId))
            {


                // SingleOrDefault throws if more than one doc type has the same ID.
                var docType = (Application.Current as App).MainShell.DocTypes.SingleOrDefault(x => x.ID == (this.DataContext as DaxDefinitionValue).DocTypeId);
                // When no doc type matches the id, DocTypeName is left at whatever it held before.
                if (docType != null)
                {
                    DocTypeName = docType.Name;
                }
            }
            else
            {
                DocTypeName = "None";
            }
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The as-cast yields null when the data context is not a DaxDefinitionValue.
            ViewModel.ConvertMeasureToQueryMeasureAndAddToQueryMembers(this.DataContext as DaxDefinitionValue);
        }
    }
}
