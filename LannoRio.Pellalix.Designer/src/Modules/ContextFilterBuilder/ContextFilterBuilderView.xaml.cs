using LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace LannoRio.Pellalix.Designer.Modules.ContextFilterBuilder
{
    /// <summary>
    /// Interaction logic for ContextFilterBuilderView.xaml
    /// </summary>
    public partial class ContextFilterBuilderView : RadPane
    {
        /// <summary>
        /// The inner ContextFilterBuilder control shares this pane's view model.
        /// </summary>
        public ContextFilterBuilderView(ContextFilterBuilderViewModel vm)
        {
            InitializeComponent();

            this.DataContext = vm;
            this.ctrlContextFilterBuilder.DataContext = this.DataContext;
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
