/*
 * Collects the caption, description and action type for a new click action and shows a fixed
 * explanation of the chosen type. The offered types come from
 * ReportClickAction.GetValidClickActionTypes when the control is built. Each selection change
 * reruns a switch over ClickActionType that writes tbTypeExplanation. NewClickActionWindow hosts
 * this control and reads its three properties when the user creates the action.
 */
using LannoRio.Pellalix.Engine.ReportDefinition;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for NewClickAction.xaml
    /// </summary>
    public partial class NewClickAction : UserControl
    {
        #region properties

        /// <summary>
        /// Defaults to ReportLink, so a window opened without a choice creates that action type.
        /// </summary>
        public static readonly DependencyProperty ClickActionTypeProperty =
            DependencyProperty.Register
            (
                "ClickActionType",
                typeof(ReportClickActionType),
                typeof(NewClickAction),
                new PropertyMetadata(ReportClickActionType.ReportLink)
            );

        /// <summary>
        /// Read by the selection handler below, and by NewClickActionWindow to set the new action's
        /// ActionType.
        /// </summary>
        public ReportClickActionType ClickActionType
        {
            get { return (ReportClickActionType)GetValue(ClickActionTypeProperty); }
            set { SetValue(ClickActionTypeProperty, value); }
        }

        /// <summary>
        /// Starts as a placeholder, so an action created without typing a caption keeps this text.
        /// </summary>
        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register
            (
                "Caption",
                typeof(string),
                typeof(NewClickAction),
                new PropertyMetadata("<<New ClickAction>>")
            );

        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        /// <summary>
        /// Starts empty; NewClickActionWindow copies it unchanged into the new action's
        /// Description.
        /// </summary>
        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register
            (
                "Description",
                typeof(string),
                typeof(NewClickAction),
                new PropertyMetadata(string.Empty)
            );

        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }
        #endregion
        #region methods
        #region public

        public NewClickAction()
        {
            InitializeComponent();
            // Only the types returned here are offered, so a type the switch below explains may
            // never appear in the list.
            this.cboClickActionTypes.ItemsSource = ReportClickAction.GetValidClickActionTypes();
        }
        #endregion
        #region non-public
        /// <summary>
        /// Shown for any action type with no case below, including a value outside the declared
        /// enum members.
        /// </summary>
        private const string _notExplainedActionType = "<<There is no explanation for this action type>>";
        /// <summary>
        /// Rewrites the explanation on every selection change. It switches on the ClickActionType
        /// property rather than on the event arguments, so the text reflects that property's value
        /// at the moment the event fires.
        /// </summary>
        private void cboClickActionTypes_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            switch (this.ClickActionType)
            {
                // None gets its own short text instead of the generic fallback.
                case ReportClickActionType.None:
                    this.tbTypeExplanation.Text = "No action type";
                    break;
                case ReportClickActionType.ReportLink:
                    this.tbTypeExplanation.Text = "Opens a popup window containing a ReportContainer. The popup will not affect the underlying ReportContainer.";
                    break;
                case ReportClickActionType.ReportContainerLink:
                    this.tbTypeExplanation.Text = "Navigate to a new ReportContainer. The underlying ReportContainer will be replaced with the new one.";
                    break;
                case ReportClickActionType.ExternalUrl:
                    this.tbTypeExplanation.Text = "Navigate to a provided URL in new window.";
                    break;
                case ReportClickActionType.EmulateMenuItemClick:
                    this.tbTypeExplanation.Text = "This action is similar to 'Navigate to ReportContainer' but will take a menu-item as an argument instead of a ReportContainer. The menu-item will also be highlighted as the selected item in the main menu.";
                    break;
                case ReportClickActionType.RefreshReport:
                    this.tbTypeExplanation.Text = "Refresh the current report. Same action as the built-in refresh button in the report header.";
                    break;
                case ReportClickActionType.AddAsFilter:
                    this.tbTypeExplanation.Text = "Add the current row in a tablepresenter as a filter.";
                    break;
                case ReportClickActionType.ExportToExcel:
                    this.tbTypeExplanation.Text = "Create an Excel-export-file based on the report's query without presenting it in a tablepresenter up front.";
                    break;
                case ReportClickActionType.InContainerNavigation:
                    this.tbTypeExplanation.Text = "Send all contextfilters defined on the report to the other reports of the current ReportContainer without navigating away.";
                    break;
                case ReportClickActionType.OpenFollowerMaintenance:
                    this.tbTypeExplanation.Text = "Open the Followers maintenance popup window.";
                    break;
                // The four delete cases share one rule stated in their texts: the item to delete
                // is identified by the data context.
                case ReportClickActionType.DeleteTask:
                    this.tbTypeExplanation.Text = "Delete a Pellalix Operations 'Task'-item. The identification of the Task is provided by the data-context.";
                    break;
                case ReportClickActionType.DeleteActorTask:
                    this.tbTypeExplanation.Text = "Delete a Pellalix Operations 'ActorTask'-item. The identification of the ActorTask is provided by the data-context.";
                    break;
                case ReportClickActionType.DeleteTaskActorAction:
                    this.tbTypeExplanation.Text = "Delete a Pellalix Operations 'TaskActorAction'-item. The identification of the TaskActorAction is provided by the data-context.";
                    break;
                case ReportClickActionType.DeleteTaskAction:
                    this.tbTypeExplanation.Text = "Delete a Pellalix Operations 'Action'. The identification of the Action is provided by the data-context.";
                    break;
                case ReportClickActionType.NavigateToOperations:
                    this.tbTypeExplanation.Text = "Navigate to Operations.";
                    break;
                default:
                    this.tbTypeExplanation.Text = _notExplainedActionType;
                    break;
            }
        }

        #endregion
        #endregion

    }
}
