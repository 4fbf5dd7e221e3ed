using System.Windows;
using System.Windows.Controls;

namespace Pellalix.Designer.Modules.DaxQueryBuilderV2
{
    /// <summary>
    /// Interaction logic for DaxQueryMemberBasePropertyControl.xaml
    /// The description and the DAX expression of the query member in the DataContext.
    /// </summary>
    public partial class DaxQueryMemberBasePropertyControl : UserControl
    {
        /// <summary>
        /// Passed on to the expression control, which inserts parameters, variables and filters
        /// through it.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(nameof(ViewModel), typeof(DaxQueryBuilderViewModelV2), typeof(DaxQueryMemberBasePropertyControl), new PropertyMetadata(null, ViewModelPropertyChangedCallback));

        public DaxQueryBuilderViewModelV2 ViewModel
        {
            get { return (DaxQueryBuilderViewModelV2)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        private static void ViewModelPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as DaxQueryMemberBasePropertyControl;
            if (control != null)
            {
                control.daxExpressionControl.ViewModel = control.ViewModel;
            }
        }

        public DaxQueryMemberBasePropertyControl()
        {
            InitializeComponent();
        }
    }
}
