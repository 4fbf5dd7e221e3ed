/*
 * Code-behind for a WPF control that edits a filter's general settings through the
 * FilterBuilderViewModel found in its DataContext. When the DataContext changes, it fills the
 * filter group combo box and restores the default expansion level column from the filter's dynamic
 * properties. Ticking the dynamic check box runs the filter query and fills a column selector.
 * Picking a column sets the DefaultExpansionLevelColumn dependency property, whose change callback
 * writes the "DefaultExpansionLevel" dynamic property; unticking removes it. Two buttons apply an
 * on/off choice for "Allow multiple" or "Start without me" to each report container that uses the
 * filter, then list the results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LannoRio.Pellalix.Designer.Modules.FilterBuilder;
using LannoRio.Pellalix.Designer.ValueConverters;
using LannoRio.Pellalix.Engine.General;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for FilterPropertiesGeneral.xaml
    /// </summary>
    public partial class FilterPropertiesGeneral : UserControl
    {

        #region IsDynamicDefaultExpansionLevel dependency property, CLR wrapper

        /// <summary>
        /// Registered with a default of false and no change callback, so setting it runs no logic
        /// in this control.
        /// </summary>
        public static readonly DependencyProperty IsDynamicDefaultExpansionLevelProperty =
            DependencyProperty.Register("IsDynamicDefaultExpansionLevel", typeof(bool),
            typeof(FilterPropertiesGeneral), new PropertyMetadata(false));

        public bool IsDynamicDefaultExpansionLevel {
            get { return (bool)GetValue(IsDynamicDefaultExpansionLevelProperty); }
            set { SetValue(IsDynamicDefaultExpansionLevelProperty, value); }
        }
        #endregion

        #region DefaultExpansionLevelColumn dependency property, CLR wrapper, change callback handler
        /// <summary>
        /// Defaults to an empty string. WPF calls the change callback only when the value really
        /// changes, so assigning the current value again does not touch the filter definition.
        /// </summary>
        public static readonly DependencyProperty DefaultExpansionLevelColumnProperty =
            DependencyProperty.Register("DefaultExpansionLevelColumn", typeof(string),
            typeof(FilterPropertiesGeneral), new PropertyMetadata("", new PropertyChangedCallback(
                defaultExpansionLevelColumnChangedCallback)));

        public string DefaultExpansionLevelColumn {
            get { return (string)GetValue(DefaultExpansionLevelColumnProperty); }
            set { SetValue(DefaultExpansionLevelColumnProperty, value); }
        }

        /// <summary>
        /// Keeps the filter's "DefaultExpansionLevel" dynamic property in step with the column
        /// name. An existing entry is overwritten and a missing one is added, with a caption, but
        /// only for a non-blank value. A null or whitespace value changes nothing, so clearing the
        /// entry is left to cbDynamic_Unchecked. Example: setting "Level" when no entry exists adds
        /// Name "DefaultExpansionLevel", Value "Level". SingleOrDefault throws if two entries share
        /// that name.
        /// </summary>
        private static void defaultExpansionLevelColumnChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as FilterPropertiesGeneral;
            if (control != null)
            {
                var vm = control.DataContext as FilterBuilderViewModel;
                if (vm == null) return;
                var prop = vm.FilterDefinition.DynamicProperties.SingleOrDefault(x => x.Name == "DefaultExpansionLevel");
                if (prop != null && !string.IsNullOrWhiteSpace(control.DefaultExpansionLevelColumn)) prop.Value = control.DefaultExpansionLevelColumn;
                else if (!string.IsNullOrWhiteSpace(control.DefaultExpansionLevelColumn))
                    vm.FilterDefinition.DynamicProperties.Add(new DynamicProperty()
                    {
                        Name = "DefaultExpansionLevel",
                        Value = control.DefaultExpansionLevelColumn,
                        Caption = "Default Expansion Level"
                    });
            }
        }
        #endregion

        public FilterPropertiesGeneral()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// User control's data context changed
        /// Refreshes the filter group combo and tries to populate the data context and show the "isdynamic"s
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The group combo is refreshed first, on every DataContext change, even when the new
            // context is not a FilterBuilderViewModel; RefreshFilterGroupCombo then does nothing.
            RefreshFilterGroupCombo();
            var vm = DataContext as FilterBuilderViewModel;
            if (vm != null && vm.FilterDefinition != null)
            {
                var setting = vm.FilterDefinition.DynamicProperties.SingleOrDefault(x => x.Name == "DefaultExpansionLevel");
                if (setting != null)
                {
                    // This raises the change callback, which finds this same entry and writes the
                    // value back, so the definition keeps its value.
                    DefaultExpansionLevelColumn = setting.Value;
                    // If the box was unchecked, this raises Checked, so cbDynamic_Checked runs the
                    // query and fills the column selector. When no entry exists, the check box and
                    // column are left as they were.
                    cbDynamic.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Refreshes the filter group combo with the current available filter groups and selects
        /// the filter's group
        /// </summary>
        /// <param name="filterToo">If true, also refreshes the filter</param>
        private void RefreshFilterGroupCombo(bool filterToo = false)
        {
            var vm = DataContext as FilterBuilderViewModel;
            if (vm != null)
            {
                // The reload runs before FilterDefinition is read below, so the selected group
                // reflects the reloaded filter.
                if (filterToo) vm.ReloadFilter();
                // Only the group names are kept, sorted by name; the combo binds to plain strings,
                // not group objects.
                var filterGroups = vm.FrameworkDbProvider.GetFilterGroups().OrderBy(x => x.Name).Select(x => x.Name).ToList();
                // The empty entry at index 0 stands for "no group". It matches the string.Empty
                // fallback below, so a filter without a group selects this entry rather than
                // nothing.
                filterGroups.Insert(0, string.Empty);
                // Setting ItemsSource and SelectedItem raises SelectionChanged; that handler's
                // equality guard keeps this programmatic selection from reassigning the group.
                cboFilterGroups.ItemsSource = filterGroups;
                cboFilterGroups.SelectedItem = vm.FilterDefinition.FilterGroup?.Name ?? string.Empty;
            }
        }

        /// <summary>
        /// The chosen group becomes the filter's group; the empty entry leaves the filter without
        /// one. Selecting the group the filter already has changes nothing.
        /// </summary>
        private void cboFilterGroups_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var vm = DataContext as FilterBuilderViewModel;
            var name = cboFilterGroups.SelectedItem as string;
            // Returns when the selection equals the filter's current group name, with no group
            // treated as the empty string, so a refresh does not change the filter.
            if (vm == null || name == null || name == (vm.FilterDefinition.FilterGroup?.Name ?? string.Empty)) return;
            // The group is looked up again by name in a fresh list from the provider. The empty
            // entry matches no group unless one has an empty name, so FirstOrDefault yields null
            // and the filter loses its group.
            vm.FilterDefinition.FilterGroup = vm.FrameworkDbProvider.GetFilterGroups().FirstOrDefault(x => x.Name == name);
        }
        
        /// <summary>
        /// Shows the Filter Group Administration with Filter Group properties selected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOpenAdminstration_Click(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as FilterBuilderViewModel;
            if (vm != null)
            {
                var openAdmin = false;
                // A filter with unsaved changes needs confirmation; only Yes opens the
                // administration, while No or any other result leaves openAdmin false.
                if (vm.FilterDefinition.IsDirty)
                {
                    // MessageBoxResult is read right after construction, with no show call in
                    // between.
                    var dialog = new CommonControls.UserInfoDialog("The Filter has pending changes. If you are going to delete the Filter Group for this Filter, save pending changes here first! Proceed to Filter Groups administration?","Pending Filter changes",CommonControls.UserDialogTypes.UserWarning, CommonControls.UserInfoDialogButton.YesNo);
                    switch (dialog.MessageBoxResult)
                    {
                        case CommonControls.UserInfoDialogResult.No:
                            break;
                        case CommonControls.UserInfoDialogResult.Yes:
                            openAdmin = true;
                            break;
                        default:
                            break;
                    }
                }
                else
                    openAdmin = true;
                if (openAdmin)
                {
                    // The administration view is opened first and the filter groups section is
                    // selected in it afterwards.
                    Common.UIServices.SetBusyState();
                    (Application.Current as App).MainShell.DoOpenAdministration();
                    (Application.Current as App).MainShell.SelectFilterGroups();
                }
            }
        }

        /// <summary>
        /// UserControl loaded, make sure focus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // A read-only name box gets neither focus nor caret changes.
            if (!tbName.IsReadOnly) {
                tbName.Focus();
                // A name wrapped in "<<" and ">>", such as "<<New Filter>>", is selected whole, so
                // the first keystroke replaces it.
                if (tbName.Text.StartsWith("<<") && tbName.Text.EndsWith(">>")) {
                    tbName.SelectAll();
                } else {
                    tbName.CaretIndex = tbName.Text.Length; // Set the caret to the end of the text so that it will be displayed in its entirety.
                }
            }
        }

        /// <summary>
        /// Refreshes the filter group combo and also loads the current filter from database
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImgRefresh_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Reloads the filter from the database before rebuilding the group list, so both show
            // current data.
            Common.UIServices.SetBusyState();
            RefreshFilterGroupCombo(true);
        }

        /// <summary>
        /// ShowDialog returns a nullable bool; only an explicit false cancels here. A null Value
        /// from the check box window also cancels, so only a definite on or off choice is applied.
        /// </summary>
        private void AllowMultipleButton_Click(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as FilterBuilderViewModel;
            if (vm == null) return;
            var dialog = new CommonControls.CheckBoxWindow("Allow multiple", "Enable or disable Allow multiple in all Report containers usage of this Filter?");
            var ans = dialog.ShowDialog();
            if (ans == false) return;
            if (!dialog.Value.HasValue) return;
            Common.UIServices.SetBusyState();
            // Each tuple is (container Id, container Name, result of the provider call). An empty
            // list means no report container uses this filter.
            var changes = SetAllowMultipleInAllReportContainerFilterAssociations(vm.FilterDefinition.ID, dialog.Value.Value);
            if (changes.Count == 0)
            {
                new CommonControls.UserInfoDialog("No other ReportContainers had this filter", "Allow multiple", CommonControls.UserDialogTypes.UserInformation, CommonControls.UserInfoDialogButton.OK);
                return;
            }
            var sb = new StringBuilder("These ReportContainers had this Filter:");
            sb.AppendLine();
            sb.AppendLine();
            foreach (var element in changes)
            {
                // Item3 is read as "changed". Example: choosing on, a container "Sales" with Id
                // "RC1" returning false prints "Sales (RC1) was not changed (was already on)";
                // returning true prints "Sales (RC1) was changed to on".
                var action = dialog.Value.Value ? "was not changed (was already on)" : "was not changed (was already off)";
                if (element.Item3)
                    action = dialog.Value.Value ? "was changed to on" : "was changed to off";
                sb.AppendLine($"{element.Item2} ({element.Item1}) {action}");
            }
            new CommonControls.UserInfoDialog(sb.ToString(), "Allow multiple", CommonControls.UserDialogTypes.UserInformation, CommonControls.UserInfoDialogButton.OK);
        }

        /// <summary>
        /// Asks the client for the dependency node of the given filter ID. For each dependency that
        /// is a report container using the filter, it calls the per-container setter and collects
        /// (Id, Name, result), in the order the node lists its dependencies.
        /// </summary>
        internal List<Tuple<string, string, bool>> SetAllowMultipleInAllReportContainerFilterAssociations(string filterID, bool allowMultiple)
        {
            var rval = new List<Tuple<string, string, bool>>();
            var rq = new Engine.General.GetNodeParameters()
            {
                Id = filterID,
                Type = global::Pellalix.Common.PellalixEntityType.Filter,
                OnlyUses = null,
                IncludeContent = null,
                Parent = null,
                Node = null
            };
            // The collection holds just the one node fetched for the filter, so the outer loop
            // runs once.
            var nodes = new global::Pellalix.Common.Collections.ObservableCollectionEx<Engine.ElementDependencies.PellalixElementNode>();
            nodes.Add((Application.Current as App).MainShell.PellalixClient.GetNode(rq));
            foreach (var element in nodes)
                foreach (var child in element.Dependencies.Where(x => x.Type == global::Pellalix.Common.PellalixEntityType.ReportContainer && x.DependencyType == Engine.ElementDependencies.DependencyType.Uses))
                {
                    // Each container is updated by its own provider call.
                    var uibinding = SetAllowMultipleInReportContainerFilterAssociations(child, filterID, allowMultiple);
                    rval.Add(new Tuple<string, string, bool>(child.Id, child.Name, uibinding));
                }
            return rval;
        }

        /// <summary>
        /// Called from SetAllowMultipleInAllReportContainerFilterAssociations
        /// </summary>
        /// <param name="reportContainer"></param> 
        /// <param name="filterID"></param> 
        /// <param name="allowMultiple"></param>
        /// <returns></returns>
        private bool SetAllowMultipleInReportContainerFilterAssociations(Engine.ElementDependencies.PellalixElementNode reportContainer, string filterID, bool allowMultiple)
        {
            // Without a FilterBuilderViewModel, no update is made and false is returned, so the
            // container is reported as not changed.
            var vm = DataContext as FilterBuilderViewModel;
            if (vm == null) return false;
            return vm.FrameworkDbProvider.SetAllowMultipleInReportContainerFilterAssociations(reportContainer.Id, filterID, allowMultiple);
        }

        /// <summary>
        /// Same flow as AllowMultipleButton_Click, but for the "Start without me" setting and its
        /// provider call.
        /// </summary>
        private void StartWithoutMeButton_Click(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as FilterBuilderViewModel;
            if (vm == null) return;
            var dialog = new CommonControls.CheckBoxWindow("Start without me", "Enable or disable Start without me in all Report containers usage of this Filter?");
            var ans = dialog.ShowDialog();
            if (ans == false) return;
            if (!dialog.Value.HasValue) return;
            Common.UIServices.SetBusyState();
            var changes = SetStartWithoutMeInAllReportContainerFilterAssociations(vm.FilterDefinition.ID, dialog.Value.Value);
            if (changes.Count == 0)
            {
                new CommonControls.UserInfoDialog("No other ReportContainers had this filter", "Start without me", CommonControls.UserDialogTypes.UserInformation, CommonControls.UserInfoDialogButton.OK);
                return;
            }
            var sb = new StringBuilder("These ReportContainers had this Filter:");
            sb.AppendLine();
            sb.AppendLine();
            foreach (var element in changes)
            {
                var action = dialog.Value.Value ? "was not changed (was already on)" : "was not changed (was already off)";
                if (element.Item3)
                    action = dialog.Value.Value ? "was changed to on" : "was changed to off";
                sb.AppendLine($"{element.Item2} ({element.Item1}) {action}");
            }
            new CommonControls.UserInfoDialog(sb.ToString(), "Start without me", CommonControls.UserDialogTypes.UserInformation, CommonControls.UserInfoDialogButton.OK);
        }

        /// <summary>
        /// Same traversal as SetAllowMultipleInAllReportContainerFilterAssociations, applying the
        /// "Start without me" setting instead.
        /// </summary>
        internal List<Tuple<string, string, bool>> SetStartWithoutMeInAllReportContainerFilterAssociations(string filterID, bool startWithoutMe)
        {
            var rval = new List<Tuple<string, string, bool>>();
            var rq = new Engine.General.GetNodeParameters()
            {
                Id = filterID,
                Type = global::Pellalix.Common.PellalixEntityType.Filter,
                OnlyUses = null,
                IncludeContent = null,
                Parent = null,
                Node = null
            };
            var nodes = new global::Pellalix.Common.Collections.ObservableCollectionEx<Engine.ElementDependencies.PellalixElementNode>();
            nodes.Add((Application.Current as App).MainShell.PellalixClient.GetNode(rq));
            foreach (var element in nodes)
                foreach (var child in element.Dependencies.Where(x => x.Type == global::Pellalix.Common.PellalixEntityType.ReportContainer && x.DependencyType == Engine.ElementDependencies.DependencyType.Uses))
                {
                    var uibinding = SetStartWithoutMeInReportContainerFilterAssociations(child, filterID, startWithoutMe);
                    rval.Add(new Tuple<string, string, bool>(child.Id, child.Name, uibinding));
                }
            return rval;
        }

        /// <summary>
        /// Called from SetStartWithoutMeInAllReportContainerFilterAssociations
        /// </summary>
        /// <param name="reportContainer"></param> 
        /// <param name="filterID"></param> 
        /// <param name="startWithoutMe"></param>
        /// <returns></returns>
        private bool SetStartWithoutMeInReportContainerFilterAssociations(Engine.ElementDependencies.PellalixElementNode reportContainer, string filterID, bool startWithoutMe)
        {
            // Without a FilterBuilderViewModel, no update is made and false is returned, so the
            // container is reported as not changed.
            var vm = DataContext as FilterBuilderViewModel;
            if (vm == null) return false;
            return vm.FrameworkDbProvider.SetStartWithoutMeInReportContainerFilterAssociations(reportContainer.Id, filterID, startWithoutMe);
        }

        /// <summary>
        /// "Dynamic" check box checked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbDynamic_Checked(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as FilterBuilderViewModel;
            if (vm == null) return;
            Common.UIServices.SetBusyState();
            // The query runs synchronously so that QueryResult holds this filter's result before
            // its columns are read; a null result leaves the selector unchanged.
            vm.ExecuteQuerySynchronized();
            if (vm.QueryResult == null) return;
            // Builds a map from column key to display caption; the three flags are passed as they
            // stand.
            var columns = Engine.Result.QueryResult.BuildColumnListFromQueryResult(
                    vm.QueryResult, true, true, false);
            var translateConverter = new TranslateConverter();
            foreach (var key in columns.Keys)
            {
                // Only the value argument is given to the converter, and its result is cast to
                // string to replace the caption under the same key.
                var translated = translateConverter.Convert(columns[key], null, null, null);
                columns[key] = (string)translated;
            }
            // Choosing a column in the selector then raises
            // qcsDefaultExpansionLevelColumn_SelectedQueryColumnChangedCallback.
            qcsDefaultExpansionLevelColumn.QueryColumns = columns;
        }

        /// <summary>
        /// The column chosen in the selector is stored as the default expansion level column.
        /// </summary>
        private void qcsDefaultExpansionLevelColumn_SelectedQueryColumnChangedCallback(object sender, KeyValuePair<string, string> selectedQueryColumn)
        {
            // The key is stored, not the translated caption; the change callback then writes it to
            // the filter's dynamic properties.
            DefaultExpansionLevelColumn = selectedQueryColumn.Key;
        }

        /// <summary>
        /// "Dynamic" check box unchecked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbDynamic_Unchecked(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as FilterBuilderViewModel;
            if (vm == null) return;
            // The dynamic entry is removed here because the change callback never removes it.
            var setting = vm.FilterDefinition.DynamicProperties.SingleOrDefault(x => x.Name == "DefaultExpansionLevel");
            if (setting != null) vm.FilterDefinition.DynamicProperties.Remove(setting);
            // The change callback ignores a null value, so the removed entry is not added back.
            DefaultExpansionLevelColumn = null;
        }

    }
}
