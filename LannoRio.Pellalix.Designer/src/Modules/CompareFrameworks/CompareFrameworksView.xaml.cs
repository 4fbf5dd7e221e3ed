using LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace LannoRio.Pellalix.Designer.Modules.CompareFrameworks
{
    /// <summary>
    /// Interaction logic for CompareFrameworksView.xaml: a pane, so that the elements it opens can
    /// be worked on beside it.
    /// </summary>
    public partial class CompareFrameworksView : RadPane
    {
        public CompareFrameworksView(CompareFrameworksViewModel vm)
        {
            InitializeComponent();

            this.DataContext = vm;
            this.ctrlCompareFrameworks.DataContext = this.DataContext;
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
