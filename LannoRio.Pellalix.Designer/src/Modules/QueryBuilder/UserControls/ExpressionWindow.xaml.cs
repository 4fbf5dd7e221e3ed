/*
 * Lets the user edit the expression of the query builder's selected element, and insert items
 * picked from dialogs into it. Each insert handler reads the QueryBuilderViewModel from
 * DataContext and opens a modal picker owned by the main shell. It then puts the chosen item's
 * text at the caret of txtExpression and writes the whole result to SelectedElementExpression, not
 * to the text box. The custom filter submenu is built each time the context menu opens and is
 * cleared when it closes. The context menu is suppressed for read-only system elements.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;
using Pellalix.Common.Olap;
using LannoRio.Pellalix.Designer.Common;
using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Engine.Query.Definition;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder.UserControls
{
    /// <summary>
    /// Interaction logic for ExpressionWindow.xaml
    /// </summary>
    public partial class ExpressionWindow : Window
    {
        public ExpressionWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Inserts the caption of a parameter picked in SelectQueryElementDialog. It does nothing
        /// if there is no view model, the dialog returns false, or no element was selected.
        /// </summary>
        void miInsertParameter_Click(object sender, RoutedEventArgs e)
        {
            var data = this.DataContext as QueryBuilderViewModel;

            if (null == data)
                return;

            var app = Application.Current as App;
            SelectQueryElementDialog dialog = new SelectQueryElementDialog(data,QueryStructureElement.QueryStructureType.PARAMETERS);

            dialog.Owner = app.MainShell;

            if (dialog.ShowDialog() == false)
                return;

            QueryDefinitionBaseElement obj = dialog.SelectedElement;

            if (null == obj)
                return;

            // The null fallback lets Insert run on an empty box instead of failing on a null
            // string.
            string text = this.txtExpression.Text ?? "";

            // SelectionStart is the caret, or the start of any selection; Insert adds text before
            // the selection and never replaces it.
            int iStart = this.txtExpression.SelectionStart;

            // For example, Text "a+b" with the caret at 2 and caption "P" gives "a+Pb".
            text = text.Insert(iStart, obj.Caption);

            // The new text goes to the view model; the text box itself is not written here.
            data.SelectedElementExpression = text;
        }
                
        private void miFindAndReplace_Click(object sender, RoutedEventArgs e)
        {
            FindAndReplace();
        }

        /// <summary>
        /// Find and replace is always available; setting Handled stops the query from routing
        /// further.
        /// </summary>
        private void ReplaceCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        private void ReplaceExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.FindAndReplace();
            e.Handled = true;
        }

        /// <summary>
        /// The window gets the current selection as its starting text and the text box itself, so
        /// it can work on it directly. ShowDialog blocks until it closes.
        /// </summary>
        private void FindAndReplace()
        {
            var app = Application.Current as App;
            var window = new FindAndReplaceWindow(this.txtExpression.SelectedText, this.DataContext as QueryBuilderViewModel)
            {
              Owner = app.MainShell,
              TextBox = this.txtExpression
            };
            window.ShowDialog();
        }

        /// <summary>
        /// Same flow as the parameter insert, but it inserts the VariableID of a global variable
        /// picked from SelectObjectFromList.
        /// </summary>
        private void miInsertGlobalVariable_Click(object sender, RoutedEventArgs e)
        {
            var data = this.DataContext as QueryBuilderViewModel;

            if (null == data)
                return;

            var app = Application.Current as App;
            SelectObjectFromList dialog = new SelectObjectFromList(data.FrameworkDbProvider,null,SelectionMode.Single);
            dialog.Owner = app.MainShell;
            dialog.Type = SelectObjectTypes.GlobalVariables;

            if (dialog.ShowDialog() == false)
                return;

            Engine.General.GlobalVariable gv = dialog.SelectedObject as Engine.General.GlobalVariable;

            if (null == gv)
                return;

            string text = this.txtExpression.Text ?? "";

            int iStart = this.txtExpression.SelectionStart;

            text = text.Insert(iStart, gv.VariableID);

            data.SelectedElementExpression = text;
        }

        /// <summary>
        /// Inserts a picked doc type name in single quotes, so a name Invoice becomes 'Invoice'.
        /// </summary>
        private void miInsertDocType_Click(object sender, RoutedEventArgs e)
        {
            var data = this.DataContext as QueryBuilderViewModel;

            if (null == data)
                return;

            var app = Application.Current as App;
            SelectObjectFromList dialog = new SelectObjectFromList(data.FrameworkDbProvider, null, SelectionMode.Single);
            dialog.Owner = app.MainShell;
            dialog.Type = SelectObjectTypes.DocType;

            if (dialog.ShowDialog() == false)
                return;

            Engine.General.DocType docType = dialog.SelectedObject as Engine.General.DocType;

            if (null == docType)
                return;

            string text = this.txtExpression.Text ?? "";

            int iStart = this.txtExpression.SelectionStart;

            text = text.Insert(iStart, $"'{docType.Name}'");

            data.SelectedElementExpression = text;

        }

        void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The doc type item is disabled when the selected element is a QueryDefinitionBaseElement
        /// that IsBaseElementDocTypeIdMember rejects. The filter submenu is then built with
        /// ValueMenu_Click as each item's handler.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            if ((this.DataContext as QueryBuilderViewModel).SelectedElement is QueryDefinitionBaseElement && 
                !QueryBuilderViewModel.IsBaseElementDocTypeIdMember((this.DataContext as QueryBuilderViewModel).SelectedElement as QueryDefinitionBaseElement))
                this.miInsertDocType.IsEnabled = false;

            ExpressionControl.BuildCustomFilterMenu(this.miInsertCustomFilter, ValueMenu_Click, (this.DataContext as QueryBuilderViewModel));

        }

        /// <summary>
        /// Clearing the generated items lets the next opening rebuild them from the view model's
        /// current state.
        /// </summary>
        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            ExpressionControl.ResetMenu(this.miInsertCustomFilter);
        }

        private void ValueMenu_Click(object sender, RoutedEventArgs e)
        {
            var data = this.DataContext as QueryBuilderViewModel;

            if (null == data)
                return;

            MenuItem item = sender as MenuItem;

            if (null == item)
                return;

            string text = this.txtExpression.Text ?? "";

            int iStart = this.txtExpression.SelectionStart;

            // Each filter menu item carries the filter id, name, default value, value number
            // and custom filter expression; only the expression goes into the text.
            ExpressionControl.ParseMenuItem(item, out string filterId, out string filterName, out string filterDefault, out string value, out string customFilterExpression);

            text = text.Insert(iStart, customFilterExpression);
            data.SelectedElementExpression = text;

            // The expression goes into the text first, and then the view model may record a
            // default for the filter from the parsed values.
            data.AddCustomFilterDefaultIfNeeded(filterId, filterName, filterDefault, value, customFilterExpression);

            // A blank or whitespace default leads to a UserInfoDialog warning being constructed.
            if (String.IsNullOrWhiteSpace(filterDefault))
                new UserInfoDialog("This Hybrid Filter does not have a default value. The query may not run.", "HybridFilter default",
                    UserDialogTypes.UserWarning);
        }

        private void miInsertTranslation_Click(object sender, RoutedEventArgs e)
        {
            var data = this.DataContext as QueryBuilderViewModel;

            if (null == data)
                return;

            var udsApp = Application.Current as App;
            
            if (null == udsApp)
                return;

            UIServices.SetBusyState();

            // This picker uses the main shell's CurrentProvider, while the other inserts use the
            // view model's FrameworkDbProvider.
            SelectObjectFromList dialog = new SelectObjectFromList(udsApp.MainShell.CurrentProvider, null, SelectionMode.Single);
            dialog.Type = SelectObjectTypes.Translations;
            dialog.Height = 600;
            dialog.Owner = udsApp.MainShell;

            if (dialog.ShowDialog() == false)
                return;

            Engine.General.Translation translation = dialog.SelectedObject as Engine.General.Translation;

            if (null == translation)
                return;

            string text = this.txtExpression.Text ?? "";

            int iStart = this.txtExpression.SelectionStart;

            // Descriptions longer than 20 characters are cut to their first 20 plus "...".
            string trans = translation.Description.Length > 20 ? translation.Description.Substring(0, 20) + "..." : translation.Description;

            text = text.Insert(iStart,"\"" + translation.ID + "\" /* " + trans + " */");

            data.SelectedElementExpression = text;

        }

        /// <summary>
        /// Marking the event handled keeps the menu closed for read-only system elements, so none
        /// of the insert items can run.
        /// </summary>
        private void txtExpression_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var data = this.DataContext as QueryBuilderViewModel;
            if (data == null)
                return;

            if (data.IsSystemElementAndReadOnly)
            {
                e.Handled = true;
            }
        }
    }
}
