/*
 * Code-behind for a query's property panel, working against the QueryBuilderViewModel held in
 * DataContext. The bold and underline expression boxes can be filled by typing, by dragging
 * elements onto them, or by inserting parameters and global variables picked in dialogs. Every
 * insert path builds the new text at the caret and hands it to SetFormatExpression, which runs the
 * same LostFocus logic that creates or clears the FontFlags and CustomLineFormatFlag calculated
 * members. The panel also picks the query folder and keeps the view model's connection list in
 * step with connection added or deleted messages. It fills the dependencies control when the usage
 * tab is shown.
 */
using LannoRio.Pellalix.Designer.Modules.QueryBuilder.UserControls;
using LannoRio.Pellalix.Engine.Messages;
using LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using LannoRio.Pellalix.Engine.Providers.Database;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LannoRio.Pellalix.Designer.Common;
using LannoRio.Pellalix.Designer.CommonControls;
using Pellalix.Common;
using Pellalix.Common.Utilities;
using System.Drawing;
using System.Drawing.Imaging;
using LannoRio.Pellalix.Designer.Modules.Folders.UserControls;
using Pellalix.Common.Olap;
using LannoRio.Pellalix.Designer.Modules.QueryBuilder;
using System.Windows.Input;
using LannoRio.Pellalix.Engine.Query.Definition;
using Pellalix.Engine.Query.Definition;
using System.Data;
using Telerik.Windows.DragDrop;
using LannoRio.Pellalix.Engine.General;
using Pellalix.Common.Collections;
using Telerik.Windows.Controls;
using DragEventArgs = Telerik.Windows.DragDrop.DragEventArgs;


namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for QueryPropertyControl.xaml
    /// </summary>
    public partial class QueryPropertyControl : UserControl
    {
        /// <summary>
        /// Cache for the provider, filled on the first read of FrameworkDbProvider.
        /// </summary>
        private FrameworkDbProvider _frameworkDbProvider;

        /// <summary>
        /// Takes the current provider from the main shell of the running App on first use. It stays
        /// null, and the lookup is tried again on the next read, when Application.Current is not an
        /// App.
        /// </summary>
        private FrameworkDbProvider FrameworkDbProvider
        {
            get
            {
                if (_frameworkDbProvider == null)
                {
                    var app = Application.Current as App;
                    if (app != null)
                    {
                        _frameworkDbProvider = app.MainShell.CurrentProvider;
                    }
                }
                return _frameworkDbProvider;
            }
        }

        /// <summary>
        /// A dependency property so XAML can bind to it; it defaults to false and the constructor
        /// may set it from the server settings.
        /// </summary>
        public bool OfferFollowersInQueries
        {
            get { return (bool)GetValue(OfferFollowersInQueriesProperty); }
            set { SetValue(OfferFollowersInQueriesProperty, value); }
        }

        public static readonly DependencyProperty OfferFollowersInQueriesProperty = DependencyProperty.Register("OfferFollowersInQueries", typeof(bool), typeof(QueryPropertyControl), new PropertyMetadata(false));

        public QueryPropertyControl()
        {
            this.InitializeComponent();
            // Subscribes to connection added or deleted messages so the view model's connection
            // list follows changes made elsewhere in the designer.
            QueryConnectionAddedOrDeletedMessage.Register(this, OnConnectionDeletedOrAdded);
            // The order type choices are the values of the OrderType enum.
            this.cbOrderType.ItemsSource = Utilities.EnumToList<OrderType>();

            // Handle dropping elements on the three text boxes
            DragDropManager.AddDropHandler(txtBoldExpression, OnDrop, true);
            // In each pair the final true makes the handler run even for events already marked
            // handled, so the text boxes' own drag handling does not swallow them.
            DragDropManager.AddDragOverHandler(txtBoldExpression, OnDragOver, true);
            DragDropManager.AddDropHandler(txtUnderlineExpression, OnDrop, true);
            DragDropManager.AddDragOverHandler(txtUnderlineExpression, OnDragOver, true);
            DragDropManager.AddDropHandler(tbDDNEE, OnDrop, true);
            DragDropManager.AddDragOverHandler(tbDDNEE, OnDragOver, true);

            // Reads the server setting named OfferFollowersInQueries and applies it only when
            // exactly one parameter comes back; otherwise the property keeps false. This runs
            // during construction through FrameworkDbProvider, so the App's main shell needs a
            // current provider by then.
            var sysOfferParams = FrameworkDbProvider.GetSystemParameters(SysParam.SysParamType.ServerSettings, "OfferFollowersInQueries");
            if (sysOfferParams != null && sysOfferParams.Count == 1)
            {
                OfferFollowersInQueries = sysOfferParams[0].ParameterBoolValue;
            }
        }

        /// <summary>
        /// Refuses the drag (no drop effect) when the payload under "DraggedData" is not a
        /// BaseElement; for elements the event is left as it is.
        /// </summary>
        private void OnDragOver(object sender, DragEventArgs e)
        {
            // Check if we have an element to drag…
            if (DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedData") is not BaseElement)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Only BaseElement payloads reach HandleDrop; any other payload is ignored.
        /// </summary>
        private void OnDrop(object sender, DragEventArgs e)
        {
            // Check the drag payload. If I'm dragging anything other than an element, then exit...
            var draggedObject = DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedData");
            if (draggedObject is BaseElement)
            {
                HandleDrop(sender, draggedObject);
            }
        }

        /// <summary>
        /// sender tells which box received the drop. The drill-down box has its value replaced
        /// outright, while the bold and underline boxes get the element's unique name inserted at
        /// the caret.
        /// </summary>
        private void HandleDrop(object sender, object draggedelem)
        {
            if (draggedelem == null) return;

            // Check if we dropped on the drill-down-non-empty text box
            // In this case insert the element directly
            if (sender == this.tbDDNEE)
            {
                HandleDropOnDrillDownNonEmptyExpression(draggedelem);
                return;
            }

            // Otherwise, handle inserting for the other two text boxes
            string targetText = string.Empty;
            // Stays null when the sender is none of the known boxes, which ends the method below.
            int? selectionStart = null;

            if (sender == this.txtBoldExpression)
            {
                targetText = this.txtBoldExpression.Text;
                selectionStart = this.txtBoldExpression.SelectionStart;
            }
            else if (sender == this.txtUnderlineExpression)
            {
                targetText = this.txtUnderlineExpression.Text;
                selectionStart = this.txtUnderlineExpression.SelectionStart;
            }

            if (!selectionStart.HasValue) return;

            var element = draggedelem as BaseElement;
            if (element == null) return;

            // Handle empty contents of the text box
            if (targetText == "<Member expression...>")
            {
                // When the box still shows the placeholder "<Member expression...>", the unique
                // name replaces it instead of being inserted. For example, text "A+B" with the
                // caret at 2 and the name "[M]" gives "A+[M]B".
                targetText = element.UniqueName;
                }
            else
            {
                // Insert the unique name
                targetText = targetText.Insert(selectionStart.Value, element.UniqueName);
            }

            // Update the view model
            var viewModel = this.DataContext as QueryBuilderViewModel;   
            // At this point sender can only be the bold or underline box, because any other sender
            // returned earlier.
            if (viewModel != null)
            {
                // Each formatting box writes to the calculated member it edits.
                SetFormatExpression((FindAndReplaceSupportingTextBox)sender, targetText);
            }
        }

        /// <summary>
        /// Puts an inserted or dropped text into the bold or underline box and, as leaving the box
        /// does, into the calculated member the box edits (FontFlags or CustomLineFormatFlag).
        /// </summary>
        private void SetFormatExpression(FindAndReplaceSupportingTextBox box, string text)
        {
            box.Text = text;
            // Pushes the new text to the bound source right away, so the view model already holds
            // it when the LostFocus logic below runs.
            box.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            // The LostFocus handlers do not read their event args, so null is passed.
            if (box == this.txtBoldExpression)
                txtBoldExpression_LostFocus(box, null);
            else
                txtUnderlineExpression_LostFocus(box, null);
        }

        /// <summary>
        /// Sets the view model's drill-down expression to the element's unique name, replacing any
        /// earlier value rather than inserting into it.
        /// </summary>
        private void HandleDropOnDrillDownNonEmptyExpression(object draggedelem)
        {
            // Update the view model
            var viewModel = this.DataContext as QueryBuilderViewModel;
            if (viewModel != null && draggedelem is BaseElement)
            {
                viewModel.DrillDownNonEmptyExpression = (draggedelem as BaseElement).UniqueName;
            }
        }

        /// <summary>
        /// Shows a folder picker for queries and stores the chosen folder on the view model.
        /// Cancelling, a selection that is not a folder, or a missing view model leaves the folder
        /// unchanged.
        /// </summary>
        private void bntOpenFolder_Click(object sender, RoutedEventArgs e)
        {
            // Show standard select folder window
            var selectFolderWindow = new SelectFolderWindow(PellalixEntityType.Query);
            selectFolderWindow.Title = "Select folder";
            selectFolderWindow.Height = 350;
            selectFolderWindow.Width = 300;

            // If the user pressed Cancel, then just exit
            if (selectFolderWindow.ShowDialog() == false)
            {
                return;
            }

            // Check that we have selected a folder
            PellalixFolder selectedFolder = selectFolderWindow.SelectedElement as PellalixFolder;
            if (selectedFolder == null)
            {
                return;
            }

            // Get the relevant view model and set the folder.
            QueryBuilderViewModel viewModel = this.DataContext as QueryBuilderViewModel;
            if (viewModel == null)
            {
                return;
            }

            viewModel.Folder = selectedFolder;
        }

        /* The report builder has a connection. Usually this
         * is enough to start adding objects. However, we
         * can also add and delete connections while in this
         * designer. If so, update the connection in the
         * designer...
         */ 
        public void OnConnectionDeletedOrAdded(ConnectionCreatedOrDeletedPayload payload)
        {
            // Only Analysis Services connections are kept in this list; messages about other
            // server types are ignored.
            if (payload.Connection.ServerType != ServerTypes.AnalysisServices)
            {
                return;
            }

            QueryBuilderViewModel viewModel = this.DataContext as QueryBuilderViewModel;
            if (viewModel == null)
            {
                return;
            }

            // Do we already have this connection?
            QueryConnection existingConnection = viewModel.Connections.Where(p => p.ID == payload.Connection.ID).FirstOrDefault();
            
            if (!payload.Deleted)
            {
                // If we're just opening a query, the new connection will exist already...
                if (existingConnection == null)
                {
                    // Adding is skipped when the ID is already present, so a repeated message adds
                    // no duplicate.
                    viewModel.Connections.Add(payload.Connection);
                }
            }
            else
            {
                if (existingConnection != null)
                {
                    // The stored instance is removed, not the payload's own object, since the two
                    // may differ while sharing an ID.
                    viewModel.Connections.Remove(existingConnection);
                }
            }

        }

        /// <summary>
        /// Shared by the bold and underline Insert Parameter menu items. The bold item targets the
        /// bold box and any other sender targets the underline box. The chosen parameter's Caption
        /// is inserted at that box's caret.
        /// </summary>
        private void miInsertParameter_Click(object sender, RoutedEventArgs e)
        {
            QueryBuilderViewModel viewModel = this.DataContext as QueryBuilderViewModel;
            if (viewModel == null)
                return;

            var app = Application.Current as App;
            SelectQueryElementDialog queryElementDialog = new SelectQueryElementDialog(viewModel, QueryStructureElement.QueryStructureType.PARAMETERS);
            queryElementDialog.Owner = app.MainShell;
            if (queryElementDialog.ShowDialog() == false)
                return;

            QueryDefinitionBaseElement selectedElem = queryElementDialog.SelectedElement;
            if (selectedElem == null) return;

            string targetText = string.Empty;
            int selectionStart;

            if (sender == this.miBoldInsertParameter)
            {
                targetText = this.txtBoldExpression.Text;
                selectionStart = this.txtBoldExpression.SelectionStart;
            }
            else
            {
                targetText = this.txtUnderlineExpression.Text;
                selectionStart = this.txtUnderlineExpression.SelectionStart;
            }

            // For example, text "X>0" with the caret at 0 and the caption "@P" gives "@PX>0".
            targetText = targetText.Insert(selectionStart, selectedElem.Caption);

            // Update the view model
            SetFormatExpression(sender == this.miBoldInsertParameter ? this.txtBoldExpression : this.txtUnderlineExpression, targetText);
        }

        /// <summary>
        /// Any sender other than the bold menu item opens the dialog for the underline box.
        /// </summary>
        private void miFindAndReplace_Click(object sender, RoutedEventArgs e)
        {
            if (sender == miBoldFindAndReplace)
            {
                FindAndReplace(txtBoldExpression);
                return;
            }
            FindAndReplace(txtUnderlineExpression);
        }

        /// <summary>
        /// The find-and-replace commands are always enabled for both boxes, and marking the query
        /// handled stops it from going further up the tree.
        /// </summary>
        private void BoldReplaceCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        private void UnderlineReplaceCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        /// <summary>
        /// The command route opens the same dialog as the menu items.
        /// </summary>
        private void BoldReplaceExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            FindAndReplace(txtBoldExpression);
            e.Handled = true;
        }

        private void UnderlineReplaceExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            FindAndReplace(txtUnderlineExpression);
            e.Handled = true;
        }

        /// <summary>
        /// The dialog starts with the box's selected text as its search text and is given the box
        /// itself to work on. It is modal, so this method returns only after it closes.
        /// </summary>
        private void FindAndReplace(FindAndReplaceSupportingTextBox tb)
        {
            var app = Application.Current as App;
            FindAndReplaceWindow frWindow = new FindAndReplaceWindow(tb.SelectedText, this.DataContext as QueryBuilderViewModel);
            frWindow.Owner = app.MainShell;
            frWindow.TextBox = tb;
            frWindow.ShowDialog();
        }

        /// <summary>
        /// Works like miInsertParameter_Click, but the user picks from the global variables list
        /// and the variable's VariableID is inserted at the caret.
        /// </summary>
        private void miInsertGlobalVariable_Click(object sender, RoutedEventArgs e)
        {
            QueryBuilderViewModel viewModel = this.DataContext as QueryBuilderViewModel;
            if (viewModel == null)
                return;

            var app = Application.Current as App;
            SelectObjectFromList globalVariablesDialog = new SelectObjectFromList(viewModel.FrameworkDbProvider);
            globalVariablesDialog.Owner = app.MainShell;
            globalVariablesDialog.Type = CommonControls.SelectObjectTypes.GlobalVariables;
            if (globalVariablesDialog.ShowDialog() == false)
                return;

            LannoRio.Pellalix.Engine.General.GlobalVariable globalVar = globalVariablesDialog.SelectedObject as LannoRio.Pellalix.Engine.General.GlobalVariable;
            if (globalVar == null) return;

            string targetText = string.Empty;
            int selectionStart;

            if (sender == this.miBoldInsertGlobalVariable)
            {
                targetText = this.txtBoldExpression.Text;
                selectionStart = this.txtBoldExpression.SelectionStart;
            }
            else
            {
                targetText = this.txtUnderlineExpression.Text;
                selectionStart = this.txtUnderlineExpression.SelectionStart;
            }

            targetText = targetText.Insert(selectionStart, globalVar.VariableID);

            // Update the view model
            SetFormatExpression(sender == this.miBoldInsertGlobalVariable ? this.txtBoldExpression : this.txtUnderlineExpression, targetText);
        }

        /// <summary>
        /// Keeps viewModel.FontFlags in step with the bold box. Empty text clears it; when no
        /// member exists yet, a new OLAP calculated member is created with the special FontFlags
        /// unique name and the box text as its expression.
        /// </summary>
        private void txtBoldExpression_LostFocus(object sender, RoutedEventArgs e)
        {
            QueryBuilderViewModel viewModel = this.DataContext as QueryBuilderViewModel;
            if (viewModel == null)
                return;

            CalculatedMember cm = viewModel.FontFlags;

            if (String.IsNullOrEmpty(txtBoldExpression.Text))
            {
                // This check comes before the null test on cm, so emptying the box also removes an
                // existing member.
                viewModel.FontFlags = null;
                return;
            }

            if (cm == null)
            {
                viewModel.FontFlags = new LannoRio.Pellalix.Engine.Query.Definition.CalculatedMember()
                {
                    Name = SpecialMembersHelper.GetUniqueName(SpecialMembers.FontFlags),
                    Caption = "Font flags",
                    Expression = txtBoldExpression.Text,
                    ImageKey = "CalculatedMeasure",
                    SourceType = ElementSourceType.Olap
                };
            }
        }

        /// <summary>
        /// Follows the same rules as the bold box, but for the underline box and
        /// CustomLineFormatFlag.
        /// </summary>
        private void txtUnderlineExpression_LostFocus(object sender, RoutedEventArgs e)
        {
            QueryBuilderViewModel viewModel = this.DataContext as QueryBuilderViewModel;
            if (viewModel == null)
                return;

            CalculatedMember cm = viewModel.CustomLineFormatFlag;

            if (String.IsNullOrEmpty(txtUnderlineExpression.Text))
            {
                viewModel.CustomLineFormatFlag = null;
                return;
            }

            if (cm == null)
            {
                viewModel.CustomLineFormatFlag = new LannoRio.Pellalix.Engine.Query.Definition.CalculatedMember()
                {
                    Name = SpecialMembersHelper.GetUniqueName(SpecialMembers.CustomLineFormatFlag),
                    Caption = "Custom line format",
                    Expression = txtUnderlineExpression.Text,
                    ImageKey = "CalculatedMeasure",
                    SourceType = ElementSourceType.Olap
                };
            }
        }

        /// <summary>
        /// SelectionChanged bubbles up from selectors nested inside the tabs, so only events raised
        /// by the tab control itself are handled.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.OriginalSource != this.tabControl)
            {
                return;
            }
            // When the usage tab is shown, the dependencies control is given the query's ID.
            // DataContext may be either the view model or a bare QueryDefinition, and the busy
            // state is set before the assignment.
            if (tabItemUsage.IsSelected && this.DataContext != null) 
            { 
                if (this.DataContext is QueryBuilderViewModel)
                {
                    UIServices.SetBusyState();
                    this.elementDependenciesControl.ElementId = (this.DataContext as QueryBuilderViewModel).QueryDefinition.ID;
                    return;
                }
                if (this.DataContext is QueryDefinition)
                {
                    UIServices.SetBusyState();
                    this.elementDependenciesControl.ElementId = (this.DataContext as QueryDefinition).ID;
                    return;

                }
            }
        }


        /// <summary>
        /// Suppresses the context menu, with its insert and find items, when the query is a
        /// read-only system element.
        /// </summary>
        private void txtBoldExpression_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            QueryBuilderViewModel viewModel = this.DataContext as QueryBuilderViewModel;
            if (viewModel == null)
                return;

            if (viewModel.IsSystemElementAndReadOnly)
            {
                e.Handled = true;
            }
        }

        private void txtUnderlineExpression_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            QueryBuilderViewModel viewModel = this.DataContext as QueryBuilderViewModel;
            if (viewModel == null)
                return;

            if (viewModel.IsSystemElementAndReadOnly)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Focuses the name box on load. A name wrapped in &lt;&lt; and &gt;&gt; is fully selected
        /// so typing replaces it; any other name gets the caret at its end.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.tbName.Focus();
            if (this.tbName.Text.StartsWith("<<") && this.tbName.Text.EndsWith(">>"))
            {
                this.tbName.SelectAll();
                return;
            }

            this.tbName.CaretIndex = this.tbName.Text.Length;
        }
    }
}
