using LannoRio.Pellalix.Designer.Modules.Folders;
using LannoRio.Pellalix.Engine.ElementDependencies;
using LannoRio.Pellalix.Engine.Providers.Database;
using Pellalix.Common;
using Pellalix.Common.Collections;
using Pellalix.Common.Olap;
using Pellalix.Designer.Providers.PellalixService;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SqlClient;
using System.Linq;
using System.Windows;

namespace LannoRio.Pellalix.Designer.Modules.CompareFrameworks
{
    /// <summary>
    /// Compares this framework (the source, DB1) with the framework of another server (the target,
    /// DB2) through FrameworkDbProvider.GetCompareFrameworksElements, lists the compared elements
    /// filtered and sorted, and copies the checked ones to the target (UpdateFramework) or deletes an
    /// element that only the target holds.
    /// </summary>
    public class CompareFrameworksViewModel : BaseViewModel
    {
        private FrameworkDbProvider _targetProvider;
        private string _target;
        private string _errorMessage;
        private string _filterText;
        private PellalixFolder _selectedFolder;
        private List<IPellalixBaseElement> _checkedList = new List<IPellalixBaseElement>();
        private ObservableCollection<IPellalixBaseElement> _allElements = new ObservableCollection<IPellalixBaseElement>();
        private ObservableCollection<PellalixFolder> _folders = new ObservableCollection<PellalixFolder>();
        private ObservableCollection<string> _updateReport = new ObservableCollection<string>();
        private CompareSortBy _sortBy = CompareSortBy.ChangeDate;
        private CompareFrameworkFilter _filter = CompareFrameworkFilter.All;

        public CompareFrameworksViewModel(FrameworkDbProvider provider)
        {
            this.FrameworkDbProvider = provider;
        }

        #region Properties
        /// <summary>
        /// The URL of the target server; empty until one is connected.
        /// </summary>
        public string Target
        {
            get { return _target; }
            private set
            {
                _target = value;
                RaisePropertyChanged("Target");
            }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    RaisePropertyChanged("ErrorMessage");
                }
            }
        }

        /// <summary>
        /// Text the listed elements' name, caption or ID must hold; applied by FilterObjects.
        /// </summary>
        public string FilterText
        {
            get { return _filterText; }
            set
            {
                if (_filterText != value)
                {
                    _filterText = value;
                    RaisePropertyChanged("FilterText");
                }
            }
        }

        /// <summary>
        /// Every compared element, listed or not; the checked ones are copied by UpdateFramework.
        /// </summary>
        public List<IPellalixBaseElement> CheckedList
        {
            get { return _checkedList; }
            private set
            {
                _checkedList = value;
                RaisePropertyChanged("CheckedList");
            }
        }

        /// <summary>
        /// The listed elements: those of the selected folder (all when none is selected) that pass
        /// the status filter and the filter text, in the chosen order.
        /// </summary>
        public ObservableCollection<IPellalixBaseElement> AllElements
        {
            get { return _allElements; }
            private set
            {
                _allElements = value;
                RaisePropertyChanged("AllElements");
            }
        }

        /// <summary>
        /// The top folders of both frameworks, for the folder browser.
        /// </summary>
        public ObservableCollection<PellalixFolder> Folders
        {
            get { return _folders; }
            private set
            {
                _folders = value;
                RaisePropertyChanged("Folders");
            }
        }

        public PellalixFolder SelectedFolder
        {
            get { return _selectedFolder; }
            set
            {
                if (_selectedFolder != value)
                {
                    _selectedFolder = value;
                    RaisePropertyChanged("SelectedFolder");
                    RefreshList(null, null);
                }
            }
        }

        /// <summary>
        /// The messages of the last update, one line per element and step.
        /// </summary>
        public ObservableCollection<string> UpdateReport
        {
            get { return _updateReport; }
            private set
            {
                _updateReport = value;
                RaisePropertyChanged("UpdateReport");
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Connects the target: its framework is reached with the connection string its server gives,
        /// then both frameworks are compared.
        /// </summary>
        public void SetTarget(string server, PellalixClient targetClient)
        {
            string connectionString = targetClient.FrameworkConnectionString;
            if (string.IsNullOrEmpty(connectionString))
            {
                ErrorMessage = "The server " + server + " gives no framework connection.";
                return;
            }

            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
            FrameworkQueryConnection connection = new FrameworkQueryConnection();
            connection.ConnectionString = connectionString;
            connection.Server = builder.DataSource;
            connection.InitialCatalog = builder.InitialCatalog;

            _targetProvider = new FrameworkDbProvider(connection, MainShell.SqlQuery, FrameworkDbProvider.UserName);
            Target = server;
            RefreshFolders();
        }

        /// <summary>
        /// Compares both frameworks again.
        /// </summary>
        public void RefreshFolders()
        {
            if (_targetProvider == null)
            {
                ErrorMessage = "Please select a Target.";
                return;
            }

            try
            {
                CheckedList = FrameworkDbProvider.GetCompareFrameworksElements(_targetProvider);
                ErrorMessage = string.Empty;
            }
            catch (Exception ex)
            {
                CheckedList = new List<IPellalixBaseElement>();
                ErrorMessage = "Could not compare with " + Target + ": " + ex.Message;
            }

            Folders = new ObservableCollection<PellalixFolder>(CheckedList.OfType<PellalixFolder>().Where(x => x.Folder == null));
            _selectedFolder = null;
            RaisePropertyChanged("SelectedFolder");
            RefreshList(null, null);
        }

        /// <summary>
        /// Lists the elements again; a given order or status filter replaces the one in use.
        /// </summary>
        public void RefreshList(CompareSortBy? sortBy, CompareFrameworkFilter? filter)
        {
            if (sortBy != null)
                _sortBy = sortBy.Value;
            if (filter != null)
                _filter = filter.Value;

            IEnumerable<IPellalixBaseElement> elements = CheckedList;
            if (SelectedFolder != null)
                elements = elements.Where(x => x.Folder != null && x.Folder.Equals(SelectedFolder.ID, StringComparison.OrdinalIgnoreCase));

            switch (_filter)
            {
                case CompareFrameworkFilter.NewestOnDB1:
                    elements = elements.Where(x => x.Status == CompareFrameworkElementStatus.NewestDB1);
                    break;
                case CompareFrameworkFilter.NewestOnDB2:
                    elements = elements.Where(x => x.Status == CompareFrameworkElementStatus.NewestDB2);
                    break;
                case CompareFrameworkFilter.MissingOnDB1:
                    elements = elements.Where(x => x.Status == CompareFrameworkElementStatus.MissingDB1);
                    break;
                case CompareFrameworkFilter.MissingOnDB2:
                    elements = elements.Where(x => x.Status == CompareFrameworkElementStatus.MissingDB2);
                    break;
            }

            if (!string.IsNullOrWhiteSpace(FilterText))
            {
                string text = FilterText.Trim();
                elements = elements.Where(x => Holds(x.Name, text) || Holds(x.Caption, text) || Holds(x.ID, text));
            }

            switch (_sortBy)
            {
                case CompareSortBy.Name:
                    elements = elements.OrderBy(x => x.Name);
                    break;
                case CompareSortBy.Status:
                    elements = elements.OrderBy(x => x.Status.ToString());
                    break;
                case CompareSortBy.Type:
                    elements = elements.OrderBy(x => x.EntityType.ToString()).ThenBy(x => x.Name);
                    break;
                case CompareSortBy.User:
                    elements = elements.OrderBy(x => x.DB1UpdatedBy ?? x.DB2UpdatedBy);
                    break;
                default:
                    elements = elements.OrderByDescending(LastChange);
                    break;
            }

            AllElements = new ObservableCollection<IPellalixBaseElement>(elements);
        }

        public void FilterObjects()
        {
            RefreshList(null, null);
        }

        public void CheckAll()
        {
            SetChecked(AllElements, true);
        }

        public void UnCheckAll()
        {
            SetChecked(AllElements, false);
        }

        /// <summary>
        /// Checks the listed elements that the source holds, i.e. all that can be copied.
        /// </summary>
        public void CheckAllInSource()
        {
            SetChecked(AllElements.Where(x => x.Status != CompareFrameworkElementStatus.MissingDB1), true);
        }

        public void UnCheckAllInSource()
        {
            SetChecked(AllElements.Where(x => x.Status != CompareFrameworkElementStatus.MissingDB1), false);
        }

        /// <summary>
        /// Gives each checked element the unchecked compared elements it uses, directly or through
        /// others, as its Dependencies, so that they can be checked with it.
        /// </summary>
        public void HandleDependencies()
        {
            int withDependencies = 0;
            foreach (IPellalixBaseElement element in CheckedList.Where(x => x.IsChecked && !(x is PellalixFolder) && x.Status != CompareFrameworkElementStatus.MissingDB1).ToList())
            {
                PellalixElementNode node = ElementDependencies.GetNodeIncludingAllUses(FrameworkDbProvider, element.ID, FoldersViewModel.GetRealEntityType(element));
                // Menu groups and template groups have no node: they use no compared elements.
                if (node == null)
                    continue;
                HashSet<string> usedIds = new HashSet<string>(PellalixElementNode.GetFlattenedList(node).Keys.Where(x => x != node).Select(x => x.Id));

                ObservableCollectionEx<IPellalixBaseElement> dependencies = new ObservableCollectionEx<IPellalixBaseElement>();
                foreach (IPellalixBaseElement used in CheckedList.Where(x => !x.IsChecked && x != element && usedIds.Contains(x.ID)))
                {
                    dependencies.Add(used);
                }
                element.Dependencies = dependencies.Count > 0 ? dependencies : null;
                if (dependencies.Count > 0)
                    withDependencies++;
            }

            ErrorMessage = withDependencies == 0
                ? "The checked elements use no unchecked elements."
                : withDependencies + " checked element(s) use unchecked elements; click an element's dependency image to check them.";
        }

        /// <summary>
        /// Deletes the element from the target and takes it off the lists.
        /// </summary>
        public void DeleteObjectOnTarget(IPellalixBaseElement element)
        {
            if (!FrameworkDbProvider.DeleteObjectFromTarget(_targetProvider, element))
            {
                ErrorMessage = "Could not delete " + element.Name + " on the target: " + FrameworkDbProvider.SQLErrorMessage;
                return;
            }

            CheckedList.Remove(element);
            AllElements.Remove(element);
            UpdateReport.Add(element.Name + " (" + element.ID + ") deleted on the target - " + DateTime.Now.ToString() + ".");
        }

        /// <summary>
        /// Copies the checked elements (and, as asked, the system objects and translations) to the
        /// target, logs the update in this framework, shows its messages and compares again.
        /// </summary>
        public void UpdateFramework(bool includeSystemObjects, bool includeTranslations)
        {
            if (_targetProvider == null)
            {
                ErrorMessage = "Please select a Target.";
                return;
            }

            DateTime started = DateTime.UtcNow;
            List<IPellalixBaseElement> toUpdate = CheckedList.Where(x => x.IsChecked).ToList();
            bool updated = FrameworkDbProvider.UpdateFramework(_targetProvider, ref toUpdate, includeSystemObjects, includeTranslations, MainShell.SqlQuery, out int numberOfUpdated, out string systemObjectsMessage, out string translationsMessage);
            FrameworkDbProvider.LogCompareFrameworks(toUpdate, started, Target, includeSystemObjects, includeTranslations, systemObjectsMessage, translationsMessage);

            ObservableCollection<string> report = new ObservableCollection<string>(toUpdate.Where(x => !string.IsNullOrEmpty(x.Message)).Select(x => x.Message));
            if (!string.IsNullOrEmpty(systemObjectsMessage))
                report.Add(systemObjectsMessage);
            if (!string.IsNullOrEmpty(translationsMessage))
                report.Add(translationsMessage);

            RefreshFolders();
            UpdateReport = report;
            ErrorMessage = (updated ? string.Empty : "The system objects could not be updated. ") + numberOfUpdated + " of " + toUpdate.Count + " elements updated.";
        }

        private static Shell MainShell
        {
            get { return (Application.Current as App).MainShell; }
        }

        private static bool Holds(string value, string text)
        {
            return value != null && value.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        /// <summary>
        /// The later of the element's change dates in the two frameworks.
        /// </summary>
        private static DateTime LastChange(IPellalixBaseElement element)
        {
            DateTime db1;
            DateTime db2;
            if (!DateTime.TryParse(element.DB1LastDate, out db1))
                db1 = DateTime.MinValue;
            if (!DateTime.TryParse(element.DB2LastDate, out db2))
                db2 = DateTime.MinValue;
            return db1 > db2 ? db1 : db2;
        }

        private static void SetChecked(IEnumerable<IPellalixBaseElement> elements, bool isChecked)
        {
            foreach (IPellalixBaseElement element in elements.ToList())
            {
                element.IsChecked = isChecked;
            }
        }
        #endregion
    }
}
