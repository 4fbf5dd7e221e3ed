/*
 * Hosts the text editor for the expression of one DAX query member or special member and keeps
 * that text in step with the bound object. ReadableContent is the edited text: on a data-context
 * change it is filled from the object's Content, with doc type ids made readable for doc-type
 * members, and each change to it is written back to Content, converted the other way. Drops from
 * the query builder and the context-menu pickers insert DAX-formatted references, parameters,
 * variables, container ids, colors, doc type names or custom filter names at the caret by
 * rebuilding the whole text. The context menu is suppressed for read-only system elements, and its
 * custom filter items are rebuilt on each opening.
 */
using LannoRio.Pellalix.Designer;
using LannoRio.Pellalix.Designer.Common;
using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.Query.State.Dax;
using LannoRio.Pellalix.Engine.ReportDefinition.Containers;
using Pellalix.Engine.Query.Definition;
using Telerik.Windows.DragDrop;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LannoRio.Pellalix.Designer.Modules.QueryBuilder;
using LannoRio.Pellalix.Designer.Modules.QueryBuilder.UserControls;

namespace Pellalix.Designer.Modules.DaxQueryBuilderV2
{
    /// <summary>
    /// Interaction logic for DaxExpressionControl.xaml
    /// </summary>
    public partial class DaxExpressionControl : UserControl
    {
        /// <summary>
        /// Has no change callback; the drop and insert handlers simply return early while it is
        /// null.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(nameof(ViewModel), typeof(DaxQueryBuilderViewModelV2), typeof(DaxExpressionControl), new PropertyMetadata(null, null));

        /// <summary>
        /// Round-trips with the bound object's Content: filled by UpdateReadableContentFromContent,
        /// written back by the callback below.
        /// </summary>
        public static readonly DependencyProperty ReadableContentProperty = DependencyProperty.Register(nameof(ReadableContent), typeof(string), typeof(DaxExpressionControl), new PropertyMetadata(null, ReadableContentPropertyChangedCallback));

        public DaxQueryBuilderViewModelV2 ViewModel
        {
            get { return (DaxQueryBuilderViewModelV2)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        public string ReadableContent
        {
            get { return (string)GetValue(ReadableContentProperty); }
            set { SetValue(ReadableContentProperty, value); }
        }

        private static void ReadableContentPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as DaxExpressionControl;
            // For a query member, DocTypeId members store the text converted from readable doc
            // type names; all others store the text unchanged.
            if (control != null && control.DataContext is DaxDefinitionQueryMemberBase)
            {
                if (DaxExpressionControl.IsDaxQueryMemberDocTypeIdMember((DaxDefinitionQueryMemberBase)control.DataContext))
                {
                    (control.DataContext as DaxDefinitionQueryMemberBase).Content = QueryBuilderViewModel.ConvertFromReadableDocType(control.ReadableContent);
                }
                else
                {
                    (control.DataContext as DaxDefinitionQueryMemberBase).Content = control.ReadableContent;
                }
            }
            // SpecialMember gets the same treatment, but is recognised by its Id rather than by a
            // special-member name lookup.
            if (control != null && control.DataContext is SpecialMember)
            {
                if ((control.DataContext as SpecialMember).Id == SpecialMembers.DocTypeId)
                {
                    (control.DataContext as SpecialMember).Content = QueryBuilderViewModel.ConvertFromReadableDocType(control.ReadableContent);
                }
                else
                {
                    (control.DataContext as SpecialMember).Content = control.ReadableContent;
                }
            }
        }

        public DaxExpressionControl()
        {
            InitializeComponent();
            // The final true asks for drop events even when an element has already marked them
            // handled, so drops onto the text box still reach OnDrop.
            DragDropManager.AddDropHandler(txtExpression, OnDrop, true);
        }

        private void OnDrop(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }
            // The payload is read under the key "DraggedData"; a type matched by none of the
            // branches below leaves the text as it was, though it is still reassigned.
            var senderData = DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedData");
            // Read-only system elements ignore drops entirely.
            if (!ViewModel.IsSystemElementAndReadOnly)
            {
                var t = txtExpression.Text;
                // Text is inserted at SelectionStart, the caret or the start of any selection;
                // selected text is kept, not replaced.
                var index = txtExpression.SelectionStart;
                if (senderData is DaxDefinitionColumn)
                {
                    // Builds the DAX 'Table'[Column] form from the table name run through
                    // EnsureSingleQuotes and the column name run through EnsureSquareBrackets.
                    t = t.Insert(index, DaxHelperFunctions.EnsureSingleQuotes((senderData as DaxDefinitionColumn).TableName) + DaxHelperFunctions.EnsureSquareBrackets((senderData as DaxDefinitionColumn).ColumnName));
                }
                else if (senderData is DaxDefinitionMeasure)
                {
                    // Measures get only the bracketed name with no table prefix; the ?? turns a
                    // null result into an empty insertion.
                    t = t.Insert(index, DaxHelperFunctions.EnsureSquareBrackets((senderData as DaxDefinitionBaseElement).Name) ?? "");
                }
                else if (senderData is DaxDefinitionTable)
                {
                    // Tables are written as the quoted table name.
                    t = t.Insert(index, DaxHelperFunctions.EnsureSingleQuotes((senderData as DaxDefinitionTable).DaxName));
                }
                else if (senderData is DaxDefinitionValue)
                {
                    t = t.Insert(index, DaxHelperFunctions.EnsureSquareBrackets((senderData as DaxDefinitionValue).DaxName) ?? "");
                }
                else if (senderData is DaxDefinitionQueryMeasure)
                {
                    // A query measure is referenced by its ColumnName in brackets.
                    t = t.Insert(index, DaxHelperFunctions.EnsureSquareBrackets((senderData as DaxDefinitionQueryMeasure).ColumnName) ?? "");
                }
                else if (senderData is DaxDefinitionQueryTable)
                {
                    t = t.Insert(index, DaxHelperFunctions.EnsureSingleQuotes((senderData as DaxDefinitionQueryTable).TableName) ?? "");
                }
                else if (senderData is DaxDefinitionQueryVariable)
                {
                    // Variables are inserted bare, with no quotes or brackets.
                    t = t.Insert(index, (senderData as DaxDefinitionQueryVariable).VariableName ?? "");
                }
                txtExpression.Text = t;
            }
        }
        private void miFindAndReplace_Click(object sender, RoutedEventArgs e)
        {
            FindAndReplace();
        }
        private void ReplaceCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Find and replace is offered regardless of whether the element is read-only.
            e.CanExecute = true;
            e.Handled = true;
        }

        private void ReplaceExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            FindAndReplace();
            e.Handled = true;
        }
        private void FindAndReplace()
        {
            var shell = Application.Current as App;
            // The current selection is passed to the dialog, and the text box itself is handed
            // over through TextBox.
            var window = new FindAndReplaceWindow(txtExpression.SelectedText, null)
            {
                Owner = shell.MainShell,
                TextBox = txtExpression
            };
            window.ShowDialog();
        }
        private void miInsertParameter_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }
            var shell = Application.Current as App;
            // Opens the element picker on its Parameters list; the chosen element's Caption is
            // inserted as it stands.
            var window = new SelectQueryElementDialog(ViewModel, "Parameters")
            {
                Owner = shell.MainShell
            };
            var dr = window.ShowDialog();
            // Leaving the dialog with a false result inserts nothing.
            if (dr == false)
                return;
            var memberBase = window.SelectedElement;
            if (memberBase == null)
                return;
            var t = txtExpression.Text;
            var index = txtExpression.SelectionStart;
            t = t.Insert(index, memberBase.Caption);
            txtExpression.Text = t;
        }
        private void miInsertGlobalVariable_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }
            var shell = Application.Current as App;
            var window = new SelectObjectFromList(ViewModel.FrameworkDbProvider)
            {
                Owner = shell.MainShell,
                Type = SelectObjectTypes.GlobalVariables
            };
            var dr = window.ShowDialog();
            if (dr == false)
                return;
            var systemVariable = window.SelectedObject as GlobalVariable;
            if (systemVariable == null)
                return;
            var t = txtExpression.Text;
            var index = txtExpression.SelectionStart;
            // Global variables are inserted as their VariableID, not a display name.
            t = t.Insert(index, systemVariable.VariableID);
            txtExpression.Text = t;
        }

        private void miInsertRCID_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }
            var shell = Application.Current as App;
            var window = new SelectObjectFromList(ViewModel.FrameworkDbProvider)
            {
                Owner = shell.MainShell,
                Type = SelectObjectTypes.ReportContainer
            };
            var dr = window.ShowDialog();
            if (dr == false)
                return;
            var selectedContainer = window.SelectedObject as ReportContainer;
            if (selectedContainer == null) return;
            var t = txtExpression.Text;
            var index = txtExpression.SelectionStart;
            // Container ids are wrapped in single quotes, so an ID of 42 becomes '42'.
            t = t.Insert(index, "'" + selectedContainer.ID + "'");
            txtExpression.Text = t;
        }
        private void miInsertColor_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }
            var shell = Application.Current as App;
            var window = new SelectSystemColorWindow(ViewModel.FrameworkDbProvider)
            {
                Owner = shell.MainShell
            };
            var dr = window.ShowDialog();
            if (dr == false)
                return;
            var color = window.SelectedColor;
            var t = txtExpression.Text;
            var index = txtExpression.SelectionStart;
            // The colour's ColorID is quoted the same way as container ids.
            t = t.Insert(index, "'" + color.ColorID.ToString() + "'");
            txtExpression.Text = t;
        }
        private void miInsertDocType_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }
            var shell = Application.Current as App;
            var window = new SelectObjectFromList(ViewModel.FrameworkDbProvider)
            {
                Owner = shell.MainShell,
                Type = SelectObjectTypes.DocType
            };
            var dr = window.ShowDialog();
            if (dr == false)
                return;
            var doctype = window.SelectedObject as DocType;
            if (doctype == null)
                return;
            var t = txtExpression.Text;
            var index = txtExpression.SelectionStart;
            // Doc types are inserted as their quoted Name; for DocTypeId members ReadableContent
            // holds names, and the change callback converts them back to ids when writing Content.
            t = t.Insert(index, "'" + doctype.Name + "'");
            txtExpression.Text = t;
        }
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // Re-enabled on every opening, then disabled only for query members that are not
            // DocTypeId members; SpecialMember and other data contexts keep it enabled.
            miInsertDocType.IsEnabled = true;
            if (this.DataContext is DaxDefinitionQueryMemberBase && !IsDaxQueryMemberDocTypeIdMember(this.DataContext as DaxDefinitionQueryMemberBase))
            {
                miInsertDocType.IsEnabled = false;
            }
            // Reads the view model from the enclosing query builder control, not from this
            // control's ViewModel property.
            var qbWindow = Functions.FindVisualParent<DaxQueryBuilderUserControlV2>(this);
            if (qbWindow != null)
            {
                // Custom filter items are rebuilt on each opening and reset in ContextMenu_Closed,
                // so every opening starts from the current filter list.
                ExpressionControl.BuildCustomFilterMenu(miInsertCustomFilter, CustomFilterValueMenu_Click, qbWindow.DataContext as DaxQueryBuilderViewModelV2);
            }
        }
        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            ExpressionControl.ResetMenu(miInsertCustomFilter);
        }

        private void CustomFilterValueMenu_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }
            var customFilter = sender as MenuItem;
            if (customFilter == null)
                return;
            var t = txtExpression.Text;
            var index = txtExpression.SelectionStart;
            string oFilterID, oFilterName, oDefaultValue, oValue, oTechnicalName;
            // Recovers the filter's id, name, default value, value and technical name from the
            // clicked item; only the technical name goes into the text.
            ExpressionControl.ParseMenuItem(customFilter, out oFilterID, out oFilterName, out oDefaultValue, out oValue,
                out oTechnicalName);
            t = t.Insert(index, oTechnicalName);
            txtExpression.Text = t;

            // All parsed parts are handed to the view model, which decides whether a default has
            // to be recorded for this filter.
            ViewModel.AddCustomFilterDefaultIfNeeded(oFilterID, oFilterName, oDefaultValue, oValue, oTechnicalName);

            // The warning comes after insertion and registration, so neither is undone when the
            // filter lacks a default value.
            if (string.IsNullOrWhiteSpace(oDefaultValue))
            {
                new UserInfoDialog("This Hybrid Filter does not have a default value. The query may not run.", "HybridFilter default", UserDialogTypes.UserWarning, UserInfoDialogButton.OK);
            }
        }
        private void ContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var qbWindow = Functions.FindVisualParent<DaxQueryBuilderUserControlV2>(this);
            if (qbWindow != null)
            {
                var viewModel = qbWindow.DataContext as DaxQueryBuilderViewModelV2;
                if (viewModel != null && viewModel.IsSystemElementAndReadOnly)
                {
                    // Marking the opening event handled stops the menu from showing for read-only
                    // system elements.
                    e.Handled = true;
                }
            }
        }
        private void me_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs only when the data context changes, so later edits to Content from elsewhere
            // are not picked up here.
            UpdateReadableContentFromContent();
        }

        internal void UpdateReadableContentFromContent()
        {
            // Setting ReadableContent fires its change callback when the value differs, which
            // writes the text back to Content through the reverse conversion.
            if (DataContext is DaxDefinitionQueryMemberBase)
            {
                if (DaxExpressionControl.IsDaxQueryMemberDocTypeIdMember((DaxDefinitionQueryMemberBase)DataContext))
                {
                    ReadableContent = QueryBuilderViewModel.MakeReadableDocType((DataContext as DaxDefinitionQueryMemberBase).Content);
                }
                else
                {
                    ReadableContent = (DataContext as DaxDefinitionQueryMemberBase).Content;
                }
            }
            // Checked separately from the query-member case, with a SpecialMember recognised by
            // its Id.
            if (DataContext is SpecialMember)
            {
                if ((DataContext as SpecialMember).Id == SpecialMembers.DocTypeId)
                {
                    ReadableContent = QueryBuilderViewModel.MakeReadableDocType((DataContext as SpecialMember).Content);
                }
                else
                {
                    ReadableContent = (DataContext as SpecialMember).Content;
                }
            }
        }

        /// <summary>
        /// Only special query measures whose ColumnName resolves to the DocTypeId special member
        /// count; an unresolved name returns false.
        /// </summary>
        public static bool IsDaxQueryMemberDocTypeIdMember(DaxDefinitionQueryMemberBase element)
        {
            if (element is DaxDefinitionQueryMeasure && (element as DaxDefinitionQueryMeasure).IsSpecial)
            {
                var specialMember = SpecialMembersHelper.GetSpecialMemberForUniqueName((element as DaxDefinitionQueryMeasure).ColumnName);

                return specialMember != null && specialMember.Id == SpecialMembers.DocTypeId;
            }

            return false;
        }
    }
}
