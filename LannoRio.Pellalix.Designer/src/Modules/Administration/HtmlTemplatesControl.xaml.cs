/*
 * Code-behind for a WPF control that lists HTML templates and edits the selected one, along with
 * its macros and preview image. Nearly every handler gets the AdministrationViewModel from
 * DataContext and quietly returns if it is missing. The selection in lbTemplates decides which
 * template the delete, macro, refresh and copy actions work on. New or copied templates are added
 * to HtmlTemplates. Macros are only added after MacroEditor returns true. Each selection change
 * turns the tab's controls on or off, depending on whether the chosen template is a read-only
 * system element.
 */
using Microsoft.Win32;
using LannoRio.Pellalix.Designer.Common;
using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Engine;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using System;
using System.ComponentModel.Design;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
namespace LannoRio.Pellalix.Designer.Modules.Administration
{
    /// <summary>
    /// Interaction logic for HtmlTemplatesControl.xaml
    /// </summary>
    public partial class HtmlTemplatesControl : UserControl
    {

        /// <summary>
        /// Defaults to false. UserControl_Loaded copies the main shell's setting into it whenever a
        /// shell exists.
        /// </summary>
        public static readonly DependencyProperty AllowEditSystemElementsProperty =
            DependencyProperty.Register("AllowEditSystemElements", typeof(bool), typeof(HtmlTemplatesControl), new PropertyMetadata(false));

        public bool AllowEditSystemElements
        {
            get { return (bool)GetValue(AllowEditSystemElementsProperty); }
            set { SetValue(AllowEditSystemElementsProperty, value); }
        }

        #region Html Template

        public HtmlTemplatesControl()
        {
            InitializeComponent();
            this.Loaded += HtmlTemplatesControl_Loaded;
            // The template-type combo box lists every value of the HtmlTemplateType enum.
            cbTemplateType.ItemsSource = (global::Pellalix.Common.Utilities.Utilities.EnumToList<Engine.ReportDefinition.ReportEntities.HtmlTemplateType>());
        }

        /// <summary>
        /// Selects the first filtered template only when the view model has no selection yet. WPF
        /// can raise Loaded more than once, and this check keeps an existing selection when it
        /// does.
        /// </summary>
        private void HtmlTemplatesControl_Loaded(object sender, RoutedEventArgs e)
        {
            AdministrationViewModel viewModel = this.DataContext as AdministrationViewModel;
            if (viewModel == null)
                return;

            if (viewModel.FilteredHtmlTemplates != null && viewModel.FilteredHtmlTemplates.Count > 0 && viewModel.SelectedHtmlTemplate == null)
                lbTemplates.SelectedItem = viewModel.FilteredHtmlTemplates[0];
        }

        /// <summary>
        /// A new template gets a fresh GUID, status New with IsNew set, a placeholder caption and
        /// the ReportMainTemplate type. It is added to the full HtmlTemplates collection and then
        /// selected so it can be edited straight away.
        /// </summary>
        private void imgAddHtmlTemplate_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            AdministrationViewModel viewModel = this.DataContext as AdministrationViewModel;
            if (viewModel == null)
                return;

            LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities.HtmlTemplate newTemplate = new Engine.ReportDefinition.ReportEntities.HtmlTemplate();
            newTemplate.Status = global::Pellalix.Common.PellalixBaseElementStatus.New;
            newTemplate.IsNew = true;
            newTemplate.ID = Guid.NewGuid().ToString();
            newTemplate.Caption = "<<New Template>>";
            newTemplate.HtmlTemplateType = Engine.ReportDefinition.ReportEntities.HtmlTemplateType.ReportMainTemplate;
            viewModel.HtmlTemplates.Add(newTemplate);

            lbTemplates.SelectedItem = newTemplate;
        }

        /// <summary>
        /// Saved and unsaved templates are handled differently. An unsaved (IsNew) template is
        /// simply taken out of the collection. A saved one stays in the collection and is only
        /// flagged, after the user confirms.
        /// </summary>
        private void imgRemoveHtmlTemplate_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            AdministrationViewModel viewModel = this.DataContext as AdministrationViewModel;
            if (viewModel == null)
                return;

            LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities.HtmlTemplate selectedTemplate = lbTemplates.SelectedItem as HtmlTemplate;
            if (selectedTemplate == null)
                return;

            if (!selectedTemplate.IsNew)
            {
                // The dialog's result is read straight after it is constructed, with no separate
                // show call.
                UserInfoDialog infoDialog = new UserInfoDialog("Deleting a Html Template can create problems if there are reports using this template in your solution. Are you sure you want to delete this Html Template?", "Confirm delete", UserDialogTypes.UserWarning, UserInfoDialogButton.YesNo);
                // Only Yes and No are handled. Any other result skips the flagging but still falls
                // through to the selection reset below.
                switch (infoDialog.MessageBoxResult)
                {
                    case UserInfoDialogResult.Yes:
                        // IsDeleted, IsDirty and a Deleted status are all set together, so the
                        // template is marked as changed instead of being dropped from the list.
                        selectedTemplate.IsDeleted = true;
                        selectedTemplate.IsDirty = true;
                        selectedTemplate.Status = global::Pellalix.Common.PellalixBaseElementStatus.Deleted;
                        break;
                    case UserInfoDialogResult.No:
                        return;
                }
            }
            else
            {
                viewModel.HtmlTemplates.Remove(selectedTemplate);
            }

            // Both branches end by selecting the first item, so the editor never stays bound to
            // the template that was just removed.
            lbTemplates.SelectedIndex = 0;
        }

        /// <summary>
        /// Lets the user pick a PNG or JPG, or any file through the second filter. The view model
        /// receives both the full path and the bare file name (SafeFileName).
        /// </summary>
        private void btnSelectImage_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();

            dlg.CheckFileExists = true;
            dlg.CheckPathExists = true;
            dlg.DefaultExt = ".png";
            dlg.Title = "Select image to upload";
            dlg.Filter = "Image Files(*.PNG;*.JPG)|*.PNG;*.JPG;|All files (*.*)|*.*";

            // ShowDialog returns a nullable bool, so only an explicit false counts as a cancel
            // here.
            if (dlg.ShowDialog() == false)
                return;

            if (string.IsNullOrEmpty(dlg.FileName))
                return;

            AdministrationViewModel viewModel = this.DataContext as AdministrationViewModel;
            if (viewModel == null)
                return;

            viewModel.OpenImage(dlg.FileName, dlg.SafeFileName);
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            RefreshMacros();
        }

        /// <summary>
        /// Shared by the refresh button and by the editor losing focus. It needs both a view model
        /// and a selected template, and then lets the template rescan its own macros.
        /// </summary>
        private void RefreshMacros()
        {
            if (!(this.DataContext is AdministrationViewModel viewModel))
                return;

            if (!(lbTemplates.SelectedItem is HtmlTemplate selectedTemplate))
                return;

            selectedTemplate.RefreshTemplateMacros();
        }

        private void btnClearImage_Click(object sender, RoutedEventArgs e)
        {
            AdministrationViewModel viewModel = this.DataContext as AdministrationViewModel;
            if (viewModel == null)
                return;

            viewModel.ClearImage();
        }

        #endregion

        #region Html Templates Macros

        private void imgAddMacro_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CreateAndOpenEdit(null);
        }

        /// <summary>
        /// The value argument is null when the add image is clicked, and holds the editor's
        /// selected text when called from the context menu. The editor receives the template's
        /// existing macro collection as well. The new macro joins that collection only if the
        /// dialog returns true; on cancel it is discarded.
        /// </summary>
        private void CreateAndOpenEdit(string value)
        {
            if (!(this.DataContext is AdministrationViewModel viewModel))
                return;

            if (!(lbTemplates.SelectedItem is HtmlTemplate selectedTemplate))
                return;

            HtmlTemplateMacro newMacro = CreateNewMacro(value);

            // Open dialog
            MacroEditor editor = new MacroEditor(newMacro, selectedTemplate.HtmlTemplateMacros, false);
            editor.Owner = (App.Current as App).MainShell;
            if (editor.ShowDialog() == true)
                selectedTemplate.HtmlTemplateMacros.Add(newMacro);
        }

        /// <summary>
        /// Every field gets a placeholder for the user to fill in. A null value becomes
        /// "Undefined", while selected text such as "Total" becomes the macro's Value unchanged.
        /// </summary>
        private static HtmlTemplateMacro CreateNewMacro(string value)
        {
            return new HtmlTemplateMacro
            {
                Caption = "<<New Macro>>",
                Description = "Macro to add",
                Value = value ?? "Undefined",
                ValueType = "Undefined",
                ID = "UNDEFINED",
                Group = "Undefined"
            };
        }

        /// <summary>
        /// Does nothing when no text is selected, so a macro is never created from an empty
        /// selection.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(RawHtmlTemplateTextBox.SelectedText))
                CreateAndOpenEdit(RawHtmlTemplateTextBox.SelectedText);
        }

        #endregion

        /// <summary>
        /// CanUndo serves as a sign that the raw HTML has been edited. Tabbing through text that
        /// was never changed does not trigger a macro rescan.
        /// </summary>
        private void RawHtmlTemplateTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (RawHtmlTemplateTextBox.CanUndo)
                RefreshMacros();
        }

        /// <summary>
        /// Only a left-button double-click opens the preview. The modal viewer is bound directly to
        /// the selected template's PreviewImg.
        /// </summary>
        private void imgPreview_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                ImageViewer imageViewer = new ImageViewer();
                imageViewer.DataContext = (this.DataContext as AdministrationViewModel).SelectedHtmlTemplate.PreviewImg;
                imageViewer.ShowDialog();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            AdministrationViewModel viewModel = this.DataContext as AdministrationViewModel;
            if (viewModel == null)
                return;

            // The busy state is set before the view model's update of reports that use the
            // template runs.
            UIServices.SetBusyState();
            viewModel.UpdateReportsUsingTemplate();
        }

        /// <summary>
        /// Enables "Insert macro" only while text is selected in the raw HTML editor. It uses the
        /// menu item captured by MenuItem_Loaded.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(RawHtmlTemplateTextBox.SelectedText))
            {
                _insertMacroMenuItem.IsEnabled = false;
            }
            else
            {
                _insertMacroMenuItem.IsEnabled = true;
            }
        }

        /// <summary>
        /// Stays null until a menu item whose header equals "Insert macro" raises Loaded.
        /// ContextMenu_Opened relies on that having happened first.
        /// </summary>
        private MenuItem _insertMacroMenuItem { get; set; }
        private void MenuItem_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem)
            {
                MenuItem selectedMenuItem = sender as MenuItem;
                if (selectedMenuItem.Header.Equals("Insert macro"))
                {
                    _insertMacroMenuItem = selectedMenuItem;
                }
            }
        }

        /// <summary>
        /// Takes the view model from the clicked menu item's DataContext, not from the control's.
        /// The copy gets a new GUID, IsNew set and IsSystemElement cleared, so a copy of a system
        /// template can be edited. For example, "Invoice" becomes "Copy of Invoice". Unlike adding
        /// a template, the copy is not selected afterwards.
        /// </summary>
        private void MnuCopy_Click(object sender, RoutedEventArgs e)
        {
            AdministrationViewModel viewModel = (sender as MenuItem).DataContext as AdministrationViewModel;

            HtmlTemplate htmlTemplate = viewModel.SelectedHtmlTemplate;
            if (htmlTemplate != null)
            {
                HtmlTemplate newTemplate = (HtmlTemplate)htmlTemplate.Copy();
                newTemplate.IsNew = true;
                newTemplate.ID = Guid.NewGuid().ToString(); ;
                newTemplate.Name = "Copy of " + htmlTemplate.Name;
                newTemplate.Caption = htmlTemplate.Caption;
                newTemplate.IsSystemElement = false;
                viewModel.HtmlTemplates.Add(newTemplate);
            }
        }

        /// <summary>
        /// Opens a script window for the selected template, passed as the third constructor
        /// argument. Setting equal minimum and maximum sizes fixes the window at 800 by 430.
        /// </summary>
        private void MnuSqlScript_Click(object sender, RoutedEventArgs e)
        {
            AdministrationViewModel viewModel = (sender as MenuItem).DataContext as AdministrationViewModel;

            HtmlTemplate htmlTemplate = viewModel.SelectedHtmlTemplate;
            if (htmlTemplate != null)
            {
                SqlScriptWindow msgWindow = new SqlScriptWindow(null, null, htmlTemplate, null)
                {
                    MaxHeight = 430,
                    MinHeight = 430,
                    MaxWidth = 800,
                    MinWidth = 800
                };
                msgWindow.Owner = (App.Current as App).MainShell;
                msgWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Copies the main shell's AllowEditSystemElements into this control when a shell is
        /// available.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if ((App.Current as App).MainShell != null)
                AllowEditSystemElements = (App.Current as App).MainShell.AllowEditSystemElements;
        }

        private void LbTemplates_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AdministrationViewModel viewModel = this.DataContext as AdministrationViewModel;
            if (viewModel == null)
                return;

            // For a read-only system element, the tab's controls are switched off and the user is
            // told why. Otherwise the same call runs with true to switch them back on. Both calls
            // pass the same "Button" list.
            if (viewModel.SelectedHtmlTemplateIsSystemElementAndReadOnly)
            {
                Shell.DisableAllControls(tabControlHtmlTemplate, false, new System.Collections.Generic.List<string> { "Button" });
                new UserInfoDialog("You do not have access to edit SystemElements!", "SystemElement", UserDialogTypes.UserInformation, UserInfoDialogButton.OK);
            }
            else
                Shell.DisableAllControls(tabControlHtmlTemplate, true, new System.Collections.Generic.List<string> { "Button" });
        }

        /// <summary>
        /// Reloads the templates and tries to keep the current selection. It remembers the selected
        /// template's ID, reloads, and then selects the filtered item with the same ID. If there is
        /// no match, it selects the first item. With no prior selection the ID is null, no Equals
        /// call matches, and the first template ends up selected.
        /// </summary>
        private void ImgRefresh_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            AdministrationViewModel viewModel = this.DataContext as AdministrationViewModel;
            if (viewModel == null)
                return;

            var selectedConnectionId = (lbTemplates.SelectedItem as HtmlTemplate)?.ID;

            UIServices.SetBusyState();
            viewModel.RefreshHtmlTemplates();
            if (viewModel.FilteredHtmlTemplates is not null && viewModel.FilteredHtmlTemplates.Count > 0)
            {
                foreach (var item in viewModel.FilteredHtmlTemplates)
                {
                    // Matching uses the string ID, because the reload produces new template
                    // objects and reference comparison would never match.
                    if (item.ID.Equals(selectedConnectionId))
                    {
                        lbTemplates.SelectedItem = item;
                        return;
                    }
                }
                lbTemplates.SelectedItem = viewModel.FilteredHtmlTemplates[0];
            }
        }
    }
}
