/*
 * Docking pane that shows the serialized XML of a query result. The constructor taking a view
 * model binds that model to both the pane and the text box.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using LannoRio.Pellalix.Engine.Messages;

namespace LannoRio.Pellalix.Designer.Modules.QueryResults
{
    public partial class ResultSerializedView : RadPane
    {
        public ResultSerializedView()
        {
            InitializeComponent();
        }

        public ResultSerializedView(ResultSerializedViewModel viewModel)
            : this()
        { 
            this.DataContext = viewModel;
            // The text box gets the view model directly, matching the pane's DataContext.
            this.txtResultSerialized.DataContext = viewModel;
        }

    }
}
