/*
 * Code-behind for a view that compares elements on the current connection with a chosen target
 * server and pushes the selected ones to that target. Each handler reads the DataContext as a
 * CompareFrameworksViewModel, returns quietly when it is not one, and otherwise forwards its
 * action to that model, often after setting a busy state or a wait cursor. Target selection goes
 * from FrameworkUrlControl.Server through SetTarget, which builds a PellalixClient for the target
 * and hands it to the model. The settingTargetInCode flag makes SetTarget ignore calls made while
 * it blanks the server field itself.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Pellalix.Common;
using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Designer.Common;
using LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using LannoRio.Pellalix.Engine.Messages;
using LannoRio.Pellalix.Engine;
using Pellalix.Designer.Providers.PellalixService;
using LannoRio.Pellalix.Designer.Modules.CompareFrameworks;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for CompareFrameworks.xaml
    /// </summary>
    public partial class CompareFrameworks : UserControl
    {
        /// <summary>
        /// Dependency property with a default of false, so XAML can bind to it; me_Loaded
        /// overwrites it with the shell's setting when a shell exists.
        /// </summary>
        public static readonly DependencyProperty AllowEditSystemElementsProperty = DependencyProperty.Register(nameof(AllowEditSystemElements), typeof(bool), typeof(CompareFrameworks), new PropertyMetadata(false));

        public bool AllowEditSystemElements
        {
            get { return (bool)GetValue(AllowEditSystemElementsProperty); }
            set { SetValue(AllowEditSystemElementsProperty, value); }
        }

        /// <summary>
        /// True only while SetTarget blanks FrameworkUrlControl.Server after a declined
        /// cross-customer prompt; any SetTarget call made in that window returns at once.
        /// </summary>
        bool settingTargetInCode;

        public CompareFrameworks()
        {
            InitializeComponent();
            this.DataContextChanged += CompareFrameworks_DataContextChanged;
            // On a dev-site connection with a non-blank ProdUrl, the target is preset to that
            // production URL and locked; the null check comes first so the other two reads only
            // happen when a client exists.
            if (((App)Application.Current).MainShell.PellalixClient != null
               && ((App)Application.Current).MainShell.PellalixClient.IsDevSite
               && !String.IsNullOrWhiteSpace(((App)Application.Current).MainShell.PellalixClient.ProdUrl))
            {
                FrameworkUrlControl.Server = ((App)Application.Current).MainShell.PellalixClient.ProdUrl;
                FrameworkUrlControl.Locked = true;
            }
        }

        private void CompareFrameworks_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var model = this.DataContext as CompareFrameworksViewModel;
            if (model == null)
                return;

            // Asks for a target as soon as a model arrives without one; null and empty both count,
            // but a whitespace-only target does not.
            if (String.IsNullOrEmpty(model.Target))
                model.ErrorMessage = "Please select a Target.";
        }

        private void UpdateFramework_Click(object sender, RoutedEventArgs e)
        {
            var model = this.DataContext as CompareFrameworksViewModel;
            if (model == null)
                return;

            var count = model.CheckedList.Where(p => p.IsChecked == true).Count();
            // CheckBox.IsChecked is nullable, so this early return needs no checked rows and both
            // option boxes explicitly unchecked; in that case the user sees no prompt.
            if (count < 1 && cbIncludeSystemObjects.IsChecked == false && cbIncludeTranslations.IsChecked == false)
                return;

            // The prompt is built in lines, e.g. 3 checked rows plus translations gives "You are
            // about to update 3 objects.", a newline, the translations sentence, then the closing
            // question on its own line.
            var msg = new StringBuilder();
            if (count == 1)
                msg.AppendFormat("You are about to update 1 object.");
            if (count > 1)
                msg.AppendFormat($"You are about to update {count} objects.");

            if (cbIncludeTranslations.IsChecked == true)
            {
                // The length check keeps a leading blank line off when no object-count sentence
                // was written.
                if (msg.Length > 0)
                    msg.AppendLine();
                msg.Append("You are about to update translations.");
            }

            if (cbIncludeSystemObjects.IsChecked == true)
            {
                if (msg.Length > 0)
                    msg.AppendLine();
                msg.Append("You are about to update system objects.");
            }

            msg.AppendLine();
            msg.Append("Are you sure you want to update these objects to the target database?");

            var dialog = new UserInfoDialog(msg.ToString(), "Confirm update", UserDialogTypes.UserWarning, UserInfoDialogButton.YesNo);
            // Only a DialogResult of false stops the update; any other result goes ahead.
            if (dialog.DialogResult == false)
                return;

            // The control's Cursor is captured here and written back to Mouse.OverrideCursor in
            // finally, so the wait cursor is lifted even when UpdateFramework throws.
            var currentCursor = this.Cursor;
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                tbStatus.Text = "Updating...";
                model.UpdateFramework(cbIncludeSystemObjects.IsChecked == true, cbIncludeTranslations.IsChecked == true);
            }
            catch (Exception ex)
            {
                // Errors from UpdateFramework go to a UserInfoDialog built from the exception and
                // are not rethrown; the status text is still cleared in finally.
                var newUserInfo = new UserInfoDialog(ex);
            }
            finally
            {
                tbStatus.Text = string.Empty;
                Mouse.OverrideCursor = currentCursor;
            }
        }

        private void lbActions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void btnCheckAll_Click(object sender, RoutedEventArgs e)
        {
            var currentCursor = this.Cursor;
            // The return for a missing model also runs finally, so the wait cursor set inside the
            // try is undone on that path too.
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                var model = this.DataContext as CompareFrameworksViewModel;
                if (model == null)
                    return;
                UIServices.SetBusyState();
                model.CheckAll();
            }
            finally
            {
                Mouse.OverrideCursor = currentCursor;
            }
        }

        private void btnUnCheckAll_Click(object sender, RoutedEventArgs e)
        {
            var currentCursor = this.Cursor;
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                var model = this.DataContext as CompareFrameworksViewModel;
                if (model == null)
                    return;
                UIServices.SetBusyState();
                model.UnCheckAll();
                model.UnCheckAll();
            }
            finally
            {
                Mouse.OverrideCursor = currentCursor;
            }
        }

        private void lbActions_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Selections that are not IPellalixBaseElement are ignored; folders open a fixed-size
            // FolderProperties dialog bound to the folder, and any other element is sent out as a
            // RequestOpenElementMessage.
            var item = lbActions.SelectedItem as IPellalixBaseElement;
            if (item == null)
                return;
            if(item is PellalixFolder)
            {
                var folderPropertyDialog = new FolderProperties();
                folderPropertyDialog.DataContext= item as PellalixFolder;
                folderPropertyDialog.Height = 240;
                folderPropertyDialog.Width = 350;
                folderPropertyDialog.ShowDialog();

                return;
            }
            RequestOpenElementMessage.Send(new ActionOnElementPayload { ObjectToHandle = item });
        }

        private void btnCheckAllInSource_Click(object sender, RoutedEventArgs e)
        {
            // Same wait-cursor and busy-state pattern as the check-all handler, with the model's
            // source-scoped check method.
            var currentCursor = this.Cursor;
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                var model = this.DataContext as CompareFrameworksViewModel;
                if (model == null)
                    return;
                UIServices.SetBusyState();
                model.CheckAllInSource();
            }
            finally
            {
                Mouse.OverrideCursor = currentCursor;
            }
        }

        private void btnUnCheckAllInSource_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as the check-all-in-source handler, calling the model's source-scoped
            // uncheck method.
            var currentCursor = this.Cursor;
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                var model = this.DataContext as CompareFrameworksViewModel;
                if (model == null)
                    return;
                UIServices.SetBusyState();
                model.UnCheckAllInSource();
                model.UnCheckAllInSource();
            }
            finally
            {
                Mouse.OverrideCursor = currentCursor;
            }
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            var model = this.DataContext as CompareFrameworksViewModel;
            if (model == null)
                return;

            // ChangeDate is the fallback when none of the other four sort buttons is checked; the
            // filter argument is null here, just as the sort argument is null in the status-filter
            // handler, so each handler passes only its own setting.
            var sortBy = CompareSortBy.ChangeDate;

            if (rbSortByName.IsChecked == true)
                sortBy = CompareSortBy.Name;
            else if (rbSortByUser.IsChecked == true)
                sortBy = CompareSortBy.User;
            else if (rbSortByStatus.IsChecked == true)
                sortBy = CompareSortBy.Status;
            else if (rbSortByType.IsChecked == true)
                sortBy = CompareSortBy.Type;

            model.RefreshList(sortBy, null);
        }

        private void RadioButtonStatusFilter_Checked(object sender, RoutedEventArgs e)
        {
            var model = this.DataContext as CompareFrameworksViewModel;
            if (model == null)
                return;

            // All is the fallback when none of the four status-filter buttons is checked.
            var filter = CompareFrameworkFilter.All;

            if (rbFilterOnNewestDB1.IsChecked == true)
                filter = CompareFrameworkFilter.NewestOnDB1;
            else if (rbFilterOnNewestDB2.IsChecked == true)
                filter = CompareFrameworkFilter.NewestOnDB2;
            else if (rbFilterOnMissingDB1.IsChecked == true)
                filter = CompareFrameworkFilter.MissingOnDB1;
            else if (rbFilterOnMissingDB2.IsChecked == true)
                filter = CompareFrameworkFilter.MissingOnDB2;

            model.RefreshList(null, filter);
        }

        private void imgDeleteObject_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var model = this.DataContext as CompareFrameworksViewModel;
            if (model == null)
                return;
            // The clicked image sits in a row, so its DataContext is that row's element; the list
            // box selection wins when present, so clicking the icon on row B while row A is
            // selected acts on A.
            var selectedItem = (sender as Image)?.DataContext as IPellalixBaseElement;
            var selectedListBoxItem = lbActions.SelectedItem as IPellalixBaseElement;
            if (selectedListBoxItem == null)
                selectedListBoxItem = selectedItem;

            if (selectedListBoxItem == null)
                return;

            // Only elements in AllElements whose status is MissingDB1 are deleted; every other
            // status returns without any message.
            if (model.AllElements.Contains(selectedListBoxItem))
            {
                if (selectedListBoxItem.Status != CompareFrameworkElementStatus.MissingDB1)
                    return;

                try
                {
                    // A failed delete is shown in a dialog with the exception and a fixed message,
                    // and is not rethrown.
                    model.DeleteObjectOnTarget(selectedListBoxItem);
                }
                catch (Exception ex)
                {
                    var newUserInfo = new UserInfoDialog(ex, "An error occurred during delete of object.");
                }
            }
        }

        private void btnFilter_Click(object sender, RoutedEventArgs e)
        {
            var model = this.DataContext as CompareFrameworksViewModel;
            if (model == null)
                return;
            // Marks the UI busy before the model filters its objects.
            UIServices.SetBusyState();
            model.FilterObjects();
        }

        private void OnKeyDownHandler(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                var model = this.DataContext as CompareFrameworksViewModel;
                if (model == null)
                    return;

                // A TextBox.Text binding pushes its value on focus loss by default, so pressing
                // Enter updates the binding source explicitly before FilterObjects reads the
                // filter text.
                BindingExpression be = tbFilter.GetBindingExpression(TextBox.TextProperty);
                if (be != null)
                {
                    be.UpdateSource();
                }

                model.FilterObjects();
            }
        }

        private void ConnectButton_Click(object sender, RoutedEventArgs e)
        {
            this.SetTarget();
        }

        private void SetTarget()
        {
            // Skips calls made while this method itself blanks the server field after a declined
            // prompt.
            if (this.settingTargetInCode)
                return;

            // Nothing happens for a blank server URL.
            if (String.IsNullOrWhiteSpace(FrameworkUrlControl.Server))
                return;

            var model = this.DataContext as CompareFrameworksViewModel;
            if (model == null)
                return;

            // The target client is created before any prompt so that its CustomerID can be
            // compared with that of the shell's client.
            PellalixClient targetClient = new PellalixClient(this.FrameworkUrlControl.Server);

            var sourceCustomerID = ((App)Application.Current).MainShell.PellalixClient.CustomerID;
            var targetCustomerID = targetClient.CustomerID;
            // The prompt appears only when both customer IDs are non-null and differ; if either is
            // null, the target is accepted without asking.
            if (sourceCustomerID != null && targetCustomerID != null &&
                targetClient.CustomerID != ((App)Application.Current).MainShell.PellalixClient.CustomerID)
            {
                var dialog = new UserInfoDialog("Source and target are for different customers. Do you really want to update between customers?", "Compare Frameworks", UserDialogTypes.UserQuestion, UserInfoDialogButton.YesNo);
                if (dialog.DialogResult == false)
                {
                    // Declining blanks the server field under the guard flag and returns, so the
                    // model's target is not changed.
                    this.settingTargetInCode = true;
                    this.FrameworkUrlControl.Server = string.Empty;
                    this.settingTargetInCode = false;
                    return;
                }
            }

            UIServices.SetBusyState();
            model.SetTarget(this.FrameworkUrlControl.Server, targetClient);
            // The URL is saved under the "LastUsedTargetServer" key only after the model has
            // accepted the target.
            this.FrameworkUrlControl.SaveToConfig("LastUsedTargetServer");
        }

        private void BtnDependencies_Click(object sender, RoutedEventArgs e)
        {
            var model = this.DataContext as CompareFrameworksViewModel;
            if (model == null)
                return;

            UIServices.SetBusyState();
            // Marks the UI busy, then lets the model process dependencies for its current list.
            model.HandleDependencies();
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            if (sender is Image)
            {
                // Clicking a dependency icon checks each CheckedList entry whose ID matches one of
                // the element's dependencies, then sets the element's Dependencies to null.
                var item = (sender as Image)?.DataContext as IPellalixBaseElement;
                if (item != null)
                {
                    var model = this.DataContext as CompareFrameworksViewModel;
                    if (model == null)
                        return;
                    foreach (var depItem in ((sender as Image)?.DataContext as IPellalixBaseElement).Dependencies)
                    {
                        // SingleOrDefault throws if two entries share an ID; a dependency with no
                        // matching entry is skipped.
                        var checkedItem = model.CheckedList.SingleOrDefault(x => x.ID == depItem.ID);
                        if (checkedItem != null)
                            checkedItem.IsChecked = true;
                    }
                    item.Dependencies = null;
                }
            }
        }

        private void ImgRefresh_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var model = this.DataContext as CompareFrameworksViewModel;
            if (model == null)
                return;

            UIServices.SetBusyState();
            // Marks the UI busy before the model reloads its folders.
            model.RefreshFolders();
        }

        private void me_Loaded(object sender, RoutedEventArgs e)
        {
            // Without a MainShell the property keeps its previous value, which is the default
            // false unless something has set it.
            if (((App)Application.Current).MainShell != null)
                this.AllowEditSystemElements = ((App)Application.Current).MainShell.AllowEditSystemElements;
        }
    }
}
