using LannoRio.Pellalix.Designer.CommonControls;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using LannoRio.Pellalix.Designer.Common;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Designer.UserControls;
using LannoRio.Pellalix.Engine.Providers;
using Telerik.Windows.Controls;


namespace LannoRio.Pellalix.Designer.Modules.SolutionBrowser
{
    /// <summary>
    /// Interaction logic for SolutionBrowserView.xaml
    /// </summary>
    public partial class SolutionBrowserView : RadPane
    {


        public SolutionBrowserView()
        {

            InitializeComponent();
        }


        #region Constructor
        /// <summary>
        /// Needed by the UserControls inside the browser so that their bindings can reach the
        /// FoldersViewModel.
        /// </summary>
        public SolutionBrowserView(SolutionBrowserViewModel viewModel)
            : this()
        {

            this.DataContext = viewModel;

            //The UserControls that make up the SolutionBrowser do not have a data context
            //YTo allow them to see the FoldersViewModel, we need to asssign the SolutionBrowser datacontext
            // to the SolutionBrowser User control

            this.ctrlSolutionBrowser.DataContext = viewModel;


            viewModel.PropertyChanged += viewModel_PropertyChanged;


        }

        /// <summary>
        /// Handles only the view model that is set as this pane's DataContext, so events from any
        /// other sender are ignored.
        /// </summary>
        private void viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender != this.DataContext)
            {
                return;
            }


            SolutionBrowserViewModel viewModel = sender as SolutionBrowserViewModel;
            switch (e.PropertyName)
            {
                case "Error":
                    // A null Error means the error was cleared, so no dialog is built.
                    if (viewModel.Error == null)
                    {
                        return;
                    }
                    UserInfoDialog dialog = new UserInfoDialog(viewModel.Error.ErrorMessage, viewModel.Error.ErrorTitle, UserDialogTypes.UserError);
                    break;
            }


        }


    }
    #endregion
}
