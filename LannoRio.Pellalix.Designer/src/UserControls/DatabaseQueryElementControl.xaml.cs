/*
 * Code-behind for editing one DatabaseQueryElement in the database query builder. When the data
 * context changes, the element's type chooses the heading image and whether the direction combo
 * and the optional checkbox are enabled. Context-menu actions insert a chosen parameter's caption
 * or a custom filter's text at the caret in the expression box, then write the result to the
 * element's Expression. The custom-filter submenu is built when the menu opens and reset when it
 * closes, using the view model of the enclosing DatabaseQueryBuilderUserControl. For read-only
 * system elements the menu is suppressed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Designer.Modules.QueryBuilder;
using LannoRio.Pellalix.Designer.Modules.QueryBuilder.UserControls;
using LannoRio.Pellalix.Engine.Query.Definition;
using Pellalix.Common.Utilities;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for DatabaseQueryElementControl.xaml
    /// </summary>
    public partial class DatabaseQueryElementControl : UserControl
    {
        public DatabaseQueryElementControl()
        {
            this.InitializeComponent();
            // The handler reconfigures the control each time a new element is bound.
            this.DataContextChanged += DatabaseQueryElementControl_DataContextChanged;
        }

        public DatabaseQueryBuilderViewModel ViewModel { get; set; }

        void DatabaseQueryElementControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DatabaseQueryElement element = e.NewValue as DatabaseQueryElement;
            // Any other context leaves the previous combo, checkbox and image state unchanged.
            if (element == null)
                return;

            BitmapImage bitmap = null;

            // Custom filters and group-by elements keep the direction combo disabled. Group-by
            // elements also disable the optional checkbox: the engine uses both for order-by
            // elements only.
            if (element.Type == DatabaseQueryElement.DatabaseQueryElementType.CustomFilter)
            {
                this.cboDirection.IsEnabled = false;
                bitmap = new BitmapImage(new Uri("\\Images\\QueryProperties.png", UriKind.Relative));
            }
            else if (element.Type == DatabaseQueryElement.DatabaseQueryElementType.GroupBy)
            {
                this.cboDirection.IsEnabled = false;
                this.cbOptional.IsEnabled = false;
                bitmap = new BitmapImage(new Uri("\\Images\\GroupBy_32.png", UriKind.Relative));
            }
            else
            {
                // Every other type gets all directions except None, so None cannot be picked
                // here.
                List<OrderByDirection> directions = Utilities.EnumToList<OrderByDirection>();
                // The filter keeps the enum's declared order with None left out.
                List<OrderByDirection> modDirections = new List<OrderByDirection>();
                foreach (var dir in directions)
                {
                    if (dir != OrderByDirection.None)
                        modDirections.Add(dir);
                }

                this.cboDirection.ItemsSource = modDirections;
                this.cboDirection.IsEnabled = true;
                bitmap = new BitmapImage(new Uri("\\Images\\OrderBy_32.png", UriKind.Relative));
            }

            // Each branch assigns a bitmap, so the heading image is replaced on every element
            // change.
            if (bitmap != null)
                this.imgHeading.Source = bitmap;
        }

        private void miInsertParameter_Click(object sender, RoutedEventArgs e)
        {
            // ViewModel is set from outside the control, not from the data context. Until it is
            // set, this menu item does nothing.
            if (this.ViewModel == null)
                return;

            App app = Application.Current as App;
            SelectQueryElementDialog wnd = new SelectQueryElementDialog(this.ViewModel, DatabaseQueryStructureElement.DatabaseQueryStructureType.PARAMETERS);
            // Setting the main shell as owner keeps the dialog on top of that window.
            wnd.Owner = app.MainShell;

            var showDialog = wnd.ShowDialog();
            if (showDialog == false)
                return;

            QueryDefinitionBaseElement element = wnd.SelectedElement;
            if (element == null)
                return;

            string expression = this.tbExpression.Text;
            int caretIndex = this.tbExpression.SelectionStart;
            // The parameter's Caption is inserted at the caret, not an expression. For example,
            // caret 0 in "x" with caption "P1" gives "P1x".
            expression = expression.Insert(caretIndex, element.Caption);

            // The data context is checked only after the dialog closes, so a missing element
            // discards the choice.
            DatabaseQueryElement dq = this.DataContext as DatabaseQueryElement;
            if (dq == null)
                return;

            dq.Expression = expression;
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // Despite its name, vm holds the enclosing DatabaseQueryBuilderUserControl; the view
            // model is taken from its DataContext.
            var vm = Functions.FindVisualParent<DatabaseQueryBuilderUserControl>(this);
            if (vm != null)
            {
                // ValueMenu_Click is passed in so that clicks on the built custom-filter entries
                // come back to this control.
                ExpressionControl.BuildCustomFilterMenu(this.miInsertCustomFilter, ValueMenu_Click,
                    vm.DataContext as DatabaseQueryBuilderViewModel);

            }
        }

        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            // This pairs with ContextMenu_Opened, which builds the submenu again the next time the
            // menu opens.
            ExpressionControl.ResetMenu(this.miInsertCustomFilter);
        }

        private void ValueMenu_Click(object sender, RoutedEventArgs e)
        {
            var vm = Functions.FindVisualParent<DatabaseQueryBuilderUserControl>(this);
            if (vm != null)
            {
                var viewModel = vm.DataContext as DatabaseQueryBuilderViewModel;
                if (viewModel == null)
                    return;

                var sourceMenu = sender as MenuItem;
                if (sourceMenu == null)
                    return;

                string filterID, filterName, filterDefault, value, custfilter;
                // The clicked menu item carries filter id, name, default value, value number and filter
                // text. Only the filter text goes into the expression.
                ExpressionControl.ParseMenuItem(sourceMenu, out filterID, out filterName, out filterDefault, out value, out custfilter);

                string expression = this.tbExpression.Text;
                int caretIndex = this.tbExpression.SelectionStart;
                // The custom-filter text goes in at SelectionStart, the same way a parameter
                // caption does.
                expression = expression.Insert(caretIndex, custfilter);

                DatabaseQueryElement dq = this.DataContext as DatabaseQueryElement;
                if (dq == null)
                    return;

                dq.Expression = expression;
                // The view model receives all five parsed values, including those that were not
                // inserted into the expression.
                viewModel.AddCustomFilterDefaultIfNeeded(filterID, filterName, filterDefault, value, custfilter);

                // A blank default brings up a warning that the hybrid filter has no default
                // value.
                if (string.IsNullOrWhiteSpace(filterDefault))
                {
                    UserInfoDialog userInfo = new UserInfoDialog("This Hybrid Filter does not have a default value. The query may not run.", "HybridFilter default", UserDialogTypes.UserWarning, UserInfoDialogButton.OK);
                }
            }
        }

        private void ContextMenu_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
        {
            var vm = Functions.FindVisualParent<DatabaseQueryBuilderUserControl>(this);
            if (vm != null)
            {
                DatabaseQueryBuilderViewModel viewModel = vm.DataContext as DatabaseQueryBuilderViewModel;
                if (viewModel != null && viewModel.IsSystemElementAndReadOnly)
                {
                    // Marking the event handled cancels the opening of the context menu, so
                    // read-only system elements offer no insert actions.
                    e.Handled = true;
                }
            }
        }
    }
}
