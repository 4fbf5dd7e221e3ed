using LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace LannoRio.Pellalix.Designer.Modules.Images
{
    /// <summary>
    /// Interaction logic for ImageBuilderView.xaml
    /// </summary>
    public partial class ImageBuilderView : RadPane
    {
        /// <summary>
        /// The inner ImageBuilder control shares this pane's view model.
        /// </summary>
        public ImageBuilderView(ImageBuilderViewModel vm)
        {
            InitializeComponent();

            this.DataContext = vm;
            this.ctrlImageBuilder.DataContext = this.DataContext;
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
