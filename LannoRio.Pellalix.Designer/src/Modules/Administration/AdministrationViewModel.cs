using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using Pellalix.Common;
using Pellalix.Common.Collections;
using Pellalix.Common.Configuration;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;

namespace LannoRio.Pellalix.Designer.Modules.Administration
{
    /// <summary>
    /// The framework-wide settings edited in the Administration pane: global variables, filter
    /// groups, HTML templates, input definitions and system colours, read and saved through the
    /// framework provider, and the history of used servers kept in the user configuration.
    /// Removed elements stay in their lists, marked, until the save deletes them.
    /// </summary>
    public class AdministrationViewModel : BaseViewModel
    {
        /// <summary>
        /// The user-configuration list of used servers, which FrameworkUrlControl fills.
        /// </summary>
        private const string UsedServersKey = "LannoRio.Pellalix.Server.UsedServers";

        private ObservableCollection<GlobalVariable> _globalVariables;
        private GlobalVariable _selectedVariable;
        private List<GlobalVariable> _deletedGlobalVariables = new List<GlobalVariable>();
        private ObservableCollectionEx<FilterGroup> _filterGroups;
        private ObservableCollection<FilterGroup> _filteredFilterGroups;
        private FilterGroup _selectedFilterGroup;
        private List<Filter> _filtersInSelectedFilterGroup;
        private ObservableCollectionEx<HtmlTemplate> _htmlTemplates;
        private ObservableCollection<HtmlTemplate> _filteredHtmlTemplates;
        private HtmlTemplate _selectedHtmlTemplate;
        private ObservableCollection<InputDefinition> _inputDefinitions;
        private InputDefinition _selectedInputDefinition;
        private List<InputDefinition> _deletedInputDefinitions = new List<InputDefinition>();
        private ObservableCollection<string> _serverHistory;

        public AdministrationViewModel(FrameworkDbProvider provider)
        {
            this.FrameworkDbProvider = provider;

            GlobalVariables = provider.GetGlobalVariables();
            RefreshFilterGroups();
            RefreshHtmlTemplates();
            InputDefinitions = provider.GetInputDefinitions(false);
            SystemColors = (Application.Current as App).MainShell.SystemColors;
            ServerHistory = new ObservableCollection<string>(ConfigurationFile.GetSettingList(Source.UserConfiguration, UsedServersKey) ?? new List<string>());
        }

        #region Global variables
        public ObservableCollection<GlobalVariable> GlobalVariables
        {
            get { return _globalVariables; }
            set
            {
                if (_globalVariables != value)
                {
                    _globalVariables = value;
                    RaisePropertyChanged("GlobalVariables");
                }
            }
        }

        public GlobalVariable SelectedVariable
        {
            get { return _selectedVariable; }
            set
            {
                if (_selectedVariable != value)
                {
                    _selectedVariable = value;
                    RaisePropertyChanged("SelectedVariable");
                }
            }
        }

        /// <summary>
        /// Adds the variable and selects it; a variable whose ID is taken is refused with a message.
        /// </summary>
        public void AddGlobalVariable(GlobalVariable variable)
        {
            if (GlobalVariables.Any(x => x.ID == variable.ID))
            {
                new UserInfoDialog("A global variable with the ID '" + variable.ID + "' exists already.", "Add global variable", UserDialogTypes.UserExclamation);
                return;
            }
            GlobalVariables.Add(variable);
            SelectedVariable = variable;
        }

        /// <summary>
        /// Takes the variable out of the list; a saved one is deleted from the framework at the
        /// next save.
        /// </summary>
        public void DeleteGlobalVariable(GlobalVariable variable)
        {
            if (variable == null)
                return;

            GlobalVariables.Remove(variable);
            if (!variable.IsNew)
            {
                variable.Status = PellalixBaseElementStatus.ReadyToBeDeleted;
                _deletedGlobalVariables.Add(variable);
            }
        }
        #endregion

        #region Filter groups
        public ObservableCollectionEx<FilterGroup> FilterGroups
        {
            get { return _filterGroups; }
            set
            {
                if (_filterGroups != value)
                {
                    if (_filterGroups != null)
                    {
                        _filterGroups.CollectionChanged -= FilterGroups_Changed;
                        _filterGroups.PropertyChanged -= FilterGroups_Changed;
                    }
                    _filterGroups = value;
                    _filterGroups.CollectionChanged += FilterGroups_Changed;
                    _filterGroups.PropertyChanged += FilterGroups_Changed;
                    RaisePropertyChanged("FilterGroups");
                    UpdateFilteredFilterGroups();
                }
            }
        }

        /// <summary>
        /// The filter groups not removed (Obsolete), which the filter group list shows.
        /// </summary>
        public ObservableCollection<FilterGroup> FilteredFilterGroups
        {
            get { return _filteredFilterGroups; }
            private set
            {
                _filteredFilterGroups = value;
                RaisePropertyChanged("FilteredFilterGroups");
            }
        }

        public FilterGroup SelectedFilterGroup
        {
            get { return _selectedFilterGroup; }
            set
            {
                if (_selectedFilterGroup != value)
                {
                    _selectedFilterGroup = value;
                    RaisePropertyChanged("SelectedFilterGroup");
                    FiltersInSelectedFilterGroup = value == null || value.IsNew ? new List<Filter>() : FiltersWhereFilterGroupIsUsed(value);
                }
            }
        }

        /// <summary>
        /// The filters that belong to the selected filter group.
        /// </summary>
        public List<Filter> FiltersInSelectedFilterGroup
        {
            get { return _filtersInSelectedFilterGroup; }
            private set
            {
                _filtersInSelectedFilterGroup = value;
                RaisePropertyChanged("FiltersInSelectedFilterGroup");
            }
        }

        public void RefreshFilterGroups()
        {
            FilterGroups = ToCollectionEx(FrameworkDbProvider.GetFilterGroups());
        }

        public List<Filter> FiltersWhereFilterGroupIsUsed(FilterGroup filterGroup)
        {
            return FrameworkDbProvider.GetFiltersForFilterGroup(filterGroup.ID) ?? new List<Filter>();
        }

        /// <summary>
        /// Puts the filter in the filter group (none for null) and saves the filter.
        /// </summary>
        public void SetFilterGroup(string filterId, FilterGroup filterGroup)
        {
            Filter filter = FrameworkDbProvider.GetFilter(filterId);
            if (filter == null)
                return;

            filter.FilterGroup = filterGroup;
            SaveElement(filter, () => FrameworkDbProvider.SaveFilter(filter));
        }

        /// <summary>
        /// Saves the new and changed filter groups and deletes the removed ones, after taking them
        /// off the filters that use them. True when all succeeded.
        /// </summary>
        public bool SaveFilterGroups()
        {
            bool saved = true;
            foreach (FilterGroup filterGroup in FilterGroups.Where(x => x.IsNew || x.IsDirty).ToList())
            {
                if (filterGroup.Status == PellalixBaseElementStatus.Obsolete)
                {
                    if (!filterGroup.IsNew)
                    {
                        foreach (Filter filter in FiltersWhereFilterGroupIsUsed(filterGroup))
                        {
                            SetFilterGroup(filter.ID, null);
                        }
                        if (!SaveElement(filterGroup, () => FrameworkDbProvider.DeleteFilterGroup(filterGroup)))
                        {
                            saved = false;
                            continue;
                        }
                    }
                    FilterGroups.Remove(filterGroup);
                }
                else if (SaveElement(filterGroup, () => FrameworkDbProvider.SaveFilterGroup(filterGroup)))
                {
                    filterGroup.IsNew = false;
                    filterGroup.IsDirty = false;
                }
                else
                {
                    saved = false;
                }
            }
            return saved;
        }

        private void FilterGroups_Changed(object sender, EventArgs e)
        {
            UpdateFilteredFilterGroups();
        }

        /// <summary>
        /// Builds the shown list again only when a group came, went or was removed, so that edits
        /// inside a group keep the list and its selection.
        /// </summary>
        private void UpdateFilteredFilterGroups()
        {
            List<FilterGroup> shown = FilterGroups.Where(x => x.Status != PellalixBaseElementStatus.Obsolete).ToList();
            if (FilteredFilterGroups == null || !shown.SequenceEqual(FilteredFilterGroups))
            {
                FilteredFilterGroups = new ObservableCollection<FilterGroup>(shown);
            }
        }
        #endregion

        #region Html templates
        public ObservableCollectionEx<HtmlTemplate> HtmlTemplates
        {
            get { return _htmlTemplates; }
            set
            {
                if (_htmlTemplates != value)
                {
                    if (_htmlTemplates != null)
                    {
                        _htmlTemplates.CollectionChanged -= HtmlTemplates_Changed;
                        _htmlTemplates.PropertyChanged -= HtmlTemplates_Changed;
                    }
                    _htmlTemplates = value;
                    _htmlTemplates.CollectionChanged += HtmlTemplates_Changed;
                    _htmlTemplates.PropertyChanged += HtmlTemplates_Changed;
                    RaisePropertyChanged("HtmlTemplates");
                    UpdateFilteredHtmlTemplates();
                }
            }
        }

        /// <summary>
        /// The HTML templates not deleted, which the template list shows.
        /// </summary>
        public ObservableCollection<HtmlTemplate> FilteredHtmlTemplates
        {
            get { return _filteredHtmlTemplates; }
            private set
            {
                _filteredHtmlTemplates = value;
                RaisePropertyChanged("FilteredHtmlTemplates");
            }
        }

        public HtmlTemplate SelectedHtmlTemplate
        {
            get { return _selectedHtmlTemplate; }
            set
            {
                if (_selectedHtmlTemplate != value)
                {
                    _selectedHtmlTemplate = value;
                    RaisePropertyChanged("SelectedHtmlTemplate");
                    RaisePropertyChanged("SelectedHtmlTemplateIsSystemElementAndReadOnly");
                }
            }
        }

        /// <summary>
        /// True when the selected template is a system element and system elements may not be
        /// edited.
        /// </summary>
        public bool SelectedHtmlTemplateIsSystemElementAndReadOnly
        {
            get
            {
                return SelectedHtmlTemplate != null && SelectedHtmlTemplate.IsSystemElement && !(Application.Current as App).MainShell.AllowEditSystemElements;
            }
        }

        /// <summary>
        /// Reads the templates from the framework again; unsaved changes are dropped.
        /// </summary>
        public void RefreshHtmlTemplates()
        {
            HtmlTemplates = ToCollectionEx(FrameworkDbProvider.GetHtmlTemplates());
        }

        /// <summary>
        /// Sets the image file as the preview of the selected template.
        /// </summary>
        public void OpenImage(string fileName, string safeFileName)
        {
            if (SelectedHtmlTemplate == null)
                return;

            try
            {
                SelectedHtmlTemplate.PreviewImg = File.ReadAllBytes(fileName);
            }
            catch (Exception ex)
            {
                new UserInfoDialog(ex, "Could not read the image '" + safeFileName + "'", "Select image");
            }
        }

        public void ClearImage()
        {
            if (SelectedHtmlTemplate == null)
                return;

            SelectedHtmlTemplate.PreviewImg = null;
        }

        /// <summary>
        /// Gives every report that uses the selected template (its UsedIn) a new copy of the
        /// template and saves the report. Macro values a report has changed (ChangedInReport) are
        /// kept.
        /// </summary>
        public void UpdateReportsUsingTemplate()
        {
            HtmlTemplate template = SelectedHtmlTemplate;
            if (template == null)
                return;

            int updated = 0;
            foreach (string reportId in template.UsedIn.Keys.ToList())
            {
                Report report = FrameworkDbProvider.GetReport(reportId);
                if (report == null)
                    continue;

                foreach (TemplatePresenter presenter in report.Regions.Select(x => x.Presenter).OfType<TemplatePresenter>().Where(x => x.HtmlTemplate != null && x.HtmlTemplate.ID == template.ID))
                {
                    HtmlTemplate copy = (HtmlTemplate)template.Copy();
                    foreach (HtmlTemplateMacro macro in copy.HtmlTemplateMacros)
                    {
                        HtmlTemplateMacro old = presenter.HtmlTemplate.HtmlTemplateMacros.FirstOrDefault(x => x.ID == macro.ID && x.ChangedInReport);
                        if (old != null)
                        {
                            macro.Value = old.Value;
                            macro.ChangedInReport = true;
                        }
                    }
                    presenter.HtmlTemplate = copy;
                }

                if (SaveElement(report, () => FrameworkDbProvider.SaveReport(report)))
                {
                    updated++;
                }
            }
            new UserInfoDialog(updated + " of " + template.UsedIn.Count + " reports using the template were updated.", "Update reports", UserDialogTypes.UserInformation);
        }

        /// <summary>
        /// Saves the new and changed templates and deletes the deleted ones. True when all
        /// succeeded.
        /// </summary>
        private bool SaveHtmlTemplates()
        {
            bool saved = true;
            foreach (HtmlTemplate template in HtmlTemplates.Where(x => x.IsNew || x.IsDirty).ToList())
            {
                if (template.IsDeleted)
                {
                    if (SaveElement(template, () => FrameworkDbProvider.DeleteHtmlTemplate(template)))
                        HtmlTemplates.Remove(template);
                    else
                        saved = false;
                }
                else if (SaveElement(template, () => FrameworkDbProvider.SaveHtmlTemplate(template)))
                {
                    template.IsNew = false;
                    template.IsDirty = false;
                }
                else
                {
                    saved = false;
                }
            }
            return saved;
        }

        private void HtmlTemplates_Changed(object sender, EventArgs e)
        {
            UpdateFilteredHtmlTemplates();
        }

        private void UpdateFilteredHtmlTemplates()
        {
            List<HtmlTemplate> shown = HtmlTemplates.Where(x => !x.IsDeleted).ToList();
            if (FilteredHtmlTemplates == null || !shown.SequenceEqual(FilteredHtmlTemplates))
            {
                FilteredHtmlTemplates = new ObservableCollection<HtmlTemplate>(shown);
            }
        }
        #endregion

        #region Input definitions
        public ObservableCollection<InputDefinition> InputDefinitions
        {
            get { return _inputDefinitions; }
            set
            {
                if (_inputDefinitions != value)
                {
                    _inputDefinitions = value;
                    RaisePropertyChanged("InputDefinitions");
                }
            }
        }

        public InputDefinition SelectedInputDefinition
        {
            get { return _selectedInputDefinition; }
            set
            {
                if (_selectedInputDefinition != value)
                {
                    _selectedInputDefinition = value;
                    RaisePropertyChanged("SelectedInputDefinition");
                }
            }
        }

        public void AddInputDefinition()
        {
            InputDefinition inputDefinition = new InputDefinition() { Name = "<<New input definition>>" };
            inputDefinition.IsNew = true;
            InputDefinitions.Add(inputDefinition);
            SelectedInputDefinition = inputDefinition;
        }

        /// <summary>
        /// Takes the input definition out of the list; a saved one is deleted from the framework
        /// at the next save.
        /// </summary>
        public void DeleteInputDefinition(InputDefinition inputDefinition)
        {
            if (inputDefinition == null)
                return;

            InputDefinitions.Remove(inputDefinition);
            if (!inputDefinition.IsNew)
            {
                inputDefinition.Status = PellalixBaseElementStatus.ReadyToBeDeleted;
                _deletedInputDefinitions.Add(inputDefinition);
            }
        }
        #endregion

        #region System colours and server history
        /// <summary>
        /// The shell's system colours, which the colour pickers offer.
        /// </summary>
        public List<SystemColor> SystemColors { get; private set; }

        /// <summary>
        /// The servers remembered in the user configuration.
        /// </summary>
        public ObservableCollection<string> ServerHistory
        {
            get { return _serverHistory; }
            private set
            {
                _serverHistory = value;
                RaisePropertyChanged("ServerHistory");
            }
        }

        /// <summary>
        /// Removes the server from the remembered servers and writes the user configuration.
        /// </summary>
        public void RemoveServerHistory(string serverName)
        {
            ServerHistory.Remove(serverName);
            if (!ConfigurationFile.UpdateSettingList(Source.UserConfiguration, UsedServersKey, "Server", ServerHistory.ToList()) || !ConfigurationFile.WriteConfiguration(Source.UserConfiguration))
            {
                new UserInfoDialog("Could not write the list of used servers to the user configuration.", "Remove server", UserDialogTypes.UserError);
            }
        }
        #endregion

        #region Save
        /// <summary>
        /// Saves every change of the pane; true when all succeeded.
        /// </summary>
        public bool Save()
        {
            bool saved = true;

            foreach (GlobalVariable variable in _deletedGlobalVariables.Concat(GlobalVariables.Where(x => x.IsNew || x.IsDirty)).ToList())
            {
                if (SaveElement(variable, () => FrameworkDbProvider.SaveGlobalVariable(variable)))
                {
                    _deletedGlobalVariables.Remove(variable);
                    variable.IsDirty = false;
                }
                else
                {
                    saved = false;
                }
            }
            // The provider reads its cached variables again when they are next asked for.
            FrameworkDbProvider.GlobalVariables = null;

            saved &= SaveFilterGroups();
            saved &= SaveHtmlTemplates();

            foreach (InputDefinition inputDefinition in _deletedInputDefinitions.Concat(InputDefinitions.Where(x => x.IsNew || x.IsDirty)).ToList())
            {
                if (SaveElement(inputDefinition, () => FrameworkDbProvider.SaveInputDefinition(inputDefinition)))
                {
                    _deletedInputDefinitions.Remove(inputDefinition);
                    inputDefinition.IsNew = false;
                    inputDefinition.IsDirty = false;
                }
                else
                {
                    saved = false;
                }
            }

            foreach (SystemColor systemColor in SystemColors.Where(x => x.IsNew || x.IsDirty).ToList())
            {
                saved &= SaveElement(systemColor, () => FrameworkDbProvider.SaveSystemColor(systemColor));
            }

            return saved;
        }

        private static ObservableCollectionEx<T> ToCollectionEx<T>(IEnumerable<T> items) where T : INotifyPropertyChanged
        {
            ObservableCollectionEx<T> collection = new ObservableCollectionEx<T>();
            foreach (T item in items ?? Enumerable.Empty<T>())
            {
                collection.Add(item);
            }
            return collection;
        }

        /// <summary>
        /// Runs one save or delete of the provider, as the shell runs its own; a refused or failed
        /// one is shown with the provider's message.
        /// </summary>
        private bool SaveElement(IPellalixBaseElement element, Func<bool> save)
        {
            return (Application.Current as App).MainShell.RunProviderAction(element, save, "save");
        }
        #endregion
    }
}
