using LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace LannoRio.Pellalix.Designer.Modules.FilterBuilder
{
    /// <summary>
    /// Interaction logic for FilterBuilderView.xaml
    /// </summary>
    public partial class FilterBuilderView : RadPane
    {
        /// <summary>
        /// The property tabs share this pane's view model; the impersonation tab gets its own part
        /// of it.
        /// </summary>
        public FilterBuilderView(FilterBuilderViewModel vm)
        {
            InitializeComponent();

            this.DataContext = vm;
        }

        /// <summary>
        /// The pane itself is sent with the message as the one to close.
        /// </summary>
        private void imgClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ClosePane.Send(this);
        }
    }
}
