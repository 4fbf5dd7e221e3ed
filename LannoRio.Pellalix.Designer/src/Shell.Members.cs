using GalaSoft.MvvmLight.Messaging;
using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Designer.Modules.Folders;
using LannoRio.Pellalix.Designer.Modules.QueryBuilder;
using LannoRio.Pellalix.Designer.Modules.SolutionBrowser;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Messages;
using LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using LannoRio.Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.ReportDefinition.Containers;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.Image;
using LannoRio.Pellalix.Engine.ReportDefinition.Menu;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup;
using Microsoft.Extensions.Logging;
using Pellalix.Common;
using Pellalix.Common.Configuration;
using Pellalix.Common.Database;
using Pellalix.Common.Logging;
using Pellalix.Common.Olap;
using Pellalix.Designer.Providers.PellalixService;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SqlClient;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Image = LannoRio.Pellalix.Engine.ReportDefinition.Image.Image;
using ObjectType = LannoRio.Pellalix.Engine.General.ObjectType;

namespace LannoRio.Pellalix.Designer
{
    /// <summary>
    /// The shell's start and what the designer's panes reach through App.MainShell: the framework
    /// connection, the lists and settings read from it, and the saving of the edited elements.
    /// </summary>
    public partial class Shell
    {
        /// <summary>
        /// The settings-file key of the framework repository's connection string.
        /// </summary>
        private const string FrameworkConnectionKey = "LannoRio.Pellalix.Server.FrameworkConnection";

        private static string CannotDropThisSystemElementHere = "A system element can only be dropped on another system element, or a system filter on a report or report container and a system report container on a menu.";

        private ILogger log = Logging.LoggerFactory.CreateLogger<Shell>();
        private List<IPellalixBaseElement> _recentObjects = new List<IPellalixBaseElement>();
        private SettingsEngine _settingsEngine;
        private IEnumerable<QueryConnection> _connections;
        private ObservableCollection<DocType> _docTypes;
        private List<SystemColor> _systemColors;
        private ObservableCollection<ColumnType> _columnTypes;
        private List<Palette> _palettes;
        private ObservableCollection<InputDefinition> _inputDefinitions;

        public Shell()
        {
            InitializeComponent();

            string connectionString = ConfigurationFile.GetSetting(Source.Server, FrameworkConnectionKey);
            FrameworkQueryConnection connection = new FrameworkQueryConnection();
            if (string.IsNullOrEmpty(connectionString))
            {
                new UserInfoDialog("No framework connection is set. Add the connection string of the framework database as the Value of " + FrameworkConnectionKey + " in " + ConfigurationFile.GetConfigurationFilePathAndName(Source.Server) + ".", "No framework connection", UserDialogTypes.UserError);
            }
            else
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
                connection.ConnectionString = connectionString;
                connection.Server = builder.DataSource;
                connection.InitialCatalog = builder.InitialCatalog;
            }

            SqlQuery = new SqlQuery();
            CurrentProvider = new FrameworkDbProvider(connection, SqlQuery, Environment.UserName);

            string serverUrl = ConfigurationFile.GetSetting(Source.Server, "LannoRio.Pellalix.Server.LastUsedServer");
            if (!string.IsNullOrEmpty(serverUrl))
            {
                PellalixClient = new PellalixClient(serverUrl);
            }

            Title = Title + " - " + GetDataSourceFromConnectionString(connectionString);
            RegisterMessages();
            CreateInitialShell();
        }

        #region Framework
        /// <summary>
        /// The framework repository every pane reads and saves through.
        /// </summary>
        public FrameworkDbProvider CurrentProvider { get; private set; }

        public ISqlQuery SqlQuery { get; private set; }

        /// <summary>
        /// The framework's settings, read on first use.
        /// </summary>
        public SettingsEngine SettingsEngine
        {
            get { return _settingsEngine ?? (_settingsEngine = new SettingsEngine(CurrentProvider)); }
        }

        /// <summary>
        /// The client of the Pellalix server last connected to; null when the settings name none.
        /// </summary>
        public PellalixClient PellalixClient { get; private set; }

        /// <summary>
        /// Only with standard use are the connection and solution browsers shown.
        /// </summary>
        public bool AllowStandardUseOfDesigner { get; set; } = true;

        /// <summary>
        /// Whether system elements may be changed; they are read-only unless this is set.
        /// </summary>
        public bool AllowEditSystemElements { get; set; }

        // The framework's lists, each read from the provider on first use, so that the window
        // opens before the framework database is reached.
        public IEnumerable<QueryConnection> Connections
        {
            get { return _connections ?? (_connections = CurrentProvider.GetConnections(ServerTypes.Default)); }
        }

        public ObservableCollection<DocType> DocTypes
        {
            get { return _docTypes ?? (_docTypes = CurrentProvider.GetDocTypes()); }
        }

        public List<SystemColor> SystemColors
        {
            get { return _systemColors ?? (_systemColors = CurrentProvider.GetSystemColors()); }
        }

        public ObservableCollection<ColumnType> ColumnTypes
        {
            get { return _columnTypes ?? (_columnTypes = CurrentProvider.GetColumnTypes()); }
        }

        public List<Palette> Palettes
        {
            get { return _palettes ?? (_palettes = CurrentProvider.GetPalettes()); }
        }

        public ObservableCollection<InputDefinition> InputDefinitions
        {
            get { return _inputDefinitions ?? (_inputDefinitions = CurrentProvider.GetInputDefinitions(false)); }
        }

        /// <summary>
        /// The doc types are read again on next use, after one was added.
        /// </summary>
        public void ClearDocTypes()
        {
            _docTypes = null;
        }

        public bool GetFromSettingsEngine<T>(ObjectType objectType, ConfigType configType, string evalTag, string settingsKey, out T result)
        {
            return SettingsEngine.Get<T>(objectType, configType, evalTag, settingsKey, out result);
        }

        public void SetToSettingsEngine<T>(T value, ObjectType objectType, ConfigType configType, string evalTag, string settingsKey)
        {
            SettingsEngine.Set<T>(value, objectType, configType, evalTag, settingsKey);
        }

        public void ClearInSettingsEngine(ObjectType objectType, ConfigType configType, string evalTag, string settingsKey)
        {
            SettingsEngine.Clear(objectType, configType, evalTag, settingsKey);
        }
        #endregion

        #region Save
        public bool DoSaveReport(Report report)
        {
            return DoSave(report, () => CurrentProvider.SaveReport(report));
        }

        public bool DoSaveTileTemplate(TileTemplate tileTemplate)
        {
            return DoSave(tileTemplate, () => CurrentProvider.SaveTileTemplate(tileTemplate));
        }

        public bool DoSaveQuery(QueryDefinition query)
        {
            return DoSave(query, () => CurrentProvider.SaveQuery(query));
        }

        public bool DoSaveSqlQuery(DatabaseQueryDefinition query)
        {
            return DoSave(query, () => CurrentProvider.SaveQuery(query));
        }

        public bool DoSaveAppInsightsQuery(AppInsightsQueryDefinition query)
        {
            return DoSave(query, () => CurrentProvider.SaveQuery(query));
        }

        public bool DoSaveDaxQuery(DaxQueryDefinition query)
        {
            return DoSave(query, () => CurrentProvider.SaveQuery(query));
        }

        public bool DoSaveFilter(Filter filter)
        {
            return DoSave(filter, () => CurrentProvider.SaveFilter(filter));
        }

        public bool DoSaveContextFilter(ContextFilter contextFilter)
        {
            return DoSave(contextFilter, () => CurrentProvider.SaveContextFilter(contextFilter));
        }

        public bool DoSaveImage(Image image)
        {
            return DoSave(image, () => CurrentProvider.SaveImage(image));
        }

        public bool DoSaveMenu(MenuGroup menuGroup)
        {
            return DoSave(menuGroup, () => CurrentProvider.SaveMenuGroup(menuGroup));
        }

        public bool DoSaveReportContainer(ReportContainer reportContainer)
        {
            return DoSave(reportContainer, () => CurrentProvider.SaveReportContainer(reportContainer));
        }

        public bool DoSaveTemplateGroup(TemplateGroup templateGroup)
        {
            return DoSave(templateGroup, () => CurrentProvider.SaveTemplateGroup(templateGroup, false));
        }

        /// <summary>
        /// Runs the provider's save. The provider leaves the element's state as it was, so a saved
        /// element is marked stored and clean here, and a new one is announced to the solution
        /// browser.
        /// </summary>
        private bool DoSave(IPellalixBaseElement element, Func<bool> save)
        {
            VersionControlElement versionControlElement = element as VersionControlElement;
            bool isNew = versionControlElement != null && versionControlElement.IsNew;
            if (!RunProviderAction(element, save, "save"))
            {
                return false;
            }

            if (versionControlElement != null)
            {
                versionControlElement.IsNew = false;
            }
            element.IsDirty = false;
            if (isNew)
            {
                NewElementAddedMessage.Send(new AddDeleteSaveElementPayload { ObjectToHandle = element });
            }
            return true;
        }

        /// <summary>
        /// Saves every open editor whose element has changes; a pane that edits no single element
        /// is always saved.
        /// </summary>
        private void PerformSave()
        {
            foreach (RadPane pane in paneGroupDocumentHost.Items.OfType<RadPane>().ToList())
            {
                IPellalixBaseElement element = (pane.DataContext as BaseViewModel)?.PellalixBaseElement;
                if (element == null || element.IsDirty)
                {
                    SavePane(pane);
                }
            }
        }

        public bool SaveSelectedPane()
        {
            return SavePane(paneGroupDocumentHost.SelectedPane);
        }

        /// <summary>
        /// Saves the pane's element as a new element under the name the user enters; the pane then
        /// edits the copy. When the save fails, the element keeps its ID and name.
        /// </summary>
        private void SaveAsPane(object thePane)
        {
            VersionControlElement element = ((thePane as RadPane)?.DataContext as BaseViewModel)?.PellalixBaseElement as VersionControlElement;
            if (element == null)
            {
                return;
            }

            EnterTextWindow window = new EnterTextWindow("Save as", "Name of the new " + FoldersViewModel.GetRealEntityType((IPellalixBaseElement)element) + ":");
            if (window.ShowDialog() != true || string.IsNullOrWhiteSpace(window.EnteredText))
            {
                return;
            }

            string id = element.ID;
            string name = element.Name;
            bool isNew = element.IsNew;
            element.ID = Guid.NewGuid().ToString();
            element.Name = window.EnteredText;
            element.IsNew = true;
            if (!SavePane(thePane))
            {
                element.ID = id;
                element.Name = name;
                element.IsNew = isNew;
            }
        }

        public bool DoDeleteReport(Report report)
        {
            return DoDelete(report, () => CurrentProvider.DeleteReport(report));
        }

        public bool DoDeleteTileTemplate(TileTemplate tileTemplate)
        {
            return DoDelete(tileTemplate, () => CurrentProvider.DeleteTileTemplate(tileTemplate));
        }

        public bool DoDeleteQuery(QueryDefinition query)
        {
            return DoDelete(query, () => CurrentProvider.DeleteQuery(query));
        }

        public bool DoDeleteSqlQuery(DatabaseQueryDefinition query)
        {
            return DoDelete(query, () => CurrentProvider.DeleteQuery(query));
        }

        public bool DoDeleteAppInsightsQuery(AppInsightsQueryDefinition query)
        {
            return DoDelete(query, () => CurrentProvider.DeleteQuery(query));
        }

        public bool DoDeleteDaxQuery(DaxQueryDefinition query)
        {
            return DoDelete(query, () => CurrentProvider.DeleteQuery(query));
        }

        public bool DoDeleteFilter(Filter filter)
        {
            return DoDelete(filter, () => CurrentProvider.DeleteFilter(filter));
        }

        public bool DoDeleteContextFilter(ContextFilter contextFilter)
        {
            return DoDelete(contextFilter, () => CurrentProvider.DeleteContextFilter(contextFilter));
        }

        public bool DoDeleteImage(Image image)
        {
            return DoDelete(image, () => CurrentProvider.DeleteImage(image));
        }

        public bool DoDeleteMenuGroup(MenuGroup menuGroup)
        {
            return DoDelete(menuGroup, () => CurrentProvider.DeleteMenuGroup(menuGroup));
        }

        public bool DoDeleteReportContainer(ReportContainer reportContainer)
        {
            return DoDelete(reportContainer, () => CurrentProvider.DeleteReportContainer(reportContainer));
        }

        public bool DoDeleteTemplateGroup(TemplateGroup templateGroup)
        {
            return DoDelete(templateGroup, () => CurrentProvider.DeleteTemplateGroup(templateGroup));
        }

        /// <summary>
        /// Asks first (AskDelete), then runs the provider's delete; a deleted element leaves the
        /// solution browser.
        /// </summary>
        private bool DoDelete(IPellalixBaseElement element, Func<bool> delete)
        {
            if (!AskDelete(element) || !RunProviderAction(element, delete, "delete"))
            {
                return false;
            }

            _solutionBrowserViewModel?.FoldersViewModel.GetFolder(element.Folder)?.RemoveChildren(element);
            return true;
        }

        /// <summary>
        /// Runs a provider call on an element; a refused or failed call is shown with the
        /// provider's message.
        /// </summary>
        internal bool RunProviderAction(IPellalixBaseElement element, Func<bool> action, string verb)
        {
            try
            {
                if (action())
                {
                    return true;
                }
                new UserInfoDialog("Could not " + verb + " '" + element.Name + "'." + Environment.NewLine + CurrentProvider.SQLErrorMessage, "Could not " + verb, UserDialogTypes.UserError);
            }
            catch (Exception ex)
            {
                log.LogError(ex, "Could not " + verb + " " + element.ID);
                new UserInfoDialog(ex, "Could not " + verb + " '" + element.Name + "'", "Could not " + verb);
            }
            return false;
        }

        /// <summary>
        /// Pushes the text of the focused text box into its binding source, which by default is
        /// updated only when the box loses focus.
        /// </summary>
        private void CommitTextBoxUpdates()
        {
            TextBox textBox = Keyboard.FocusedElement as TextBox;
            if (textBox != null)
            {
                textBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            }
        }
        #endregion

        #region Panes
        private SolutionBrowserView _solutionBrowserView;
        private SolutionBrowserViewModel _solutionBrowserViewModel;

        /// <summary>
        /// The solution browser's view model; null when the browser is not shown.
        /// </summary>
        public SolutionBrowserViewModel SolutionBrowser
        {
            get { return _solutionBrowserViewModel; }
        }

        public MdxViewModel MdxViewModel { get; private set; }

        public SqlViewModel SqlViewModel { get; private set; }

        public KqlViewModel KqlViewModel { get; private set; }

        public DaxViewModel DaxViewModel { get; private set; }

        /// <summary>
        /// Set while an element is deleted and replaced by its own code, which asks nothing.
        /// </summary>
        public static bool DoNotAskDelete { get; set; }

        /// <summary>
        /// Enables or disables every input control under element. Panels, tab controls and content
        /// holders are walked through, not disabled, so that a type named in except (e.g. "Button")
        /// stays usable inside them.
        /// </summary>
        public static void DisableAllControls(FrameworkElement element, bool isEnabled, List<string> except = null)
        {
            foreach (FrameworkElement child in LogicalTreeHelper.GetChildren(element).OfType<FrameworkElement>())
            {
                if (except != null && except.Contains(child.GetType().Name))
                {
                    continue;
                }

                if (child is Panel || child is Decorator || child is TabControl || (child is ContentControl && !(child is ButtonBase)))
                {
                    DisableAllControls(child, isEnabled, except);
                }
                else
                {
                    child.IsEnabled = isEnabled;
                }
            }
        }

        /// <summary>
        /// Selects the open pane that edits the element with this ID; false when none does.
        /// </summary>
        private bool SelectOpenPane(string id)
        {
            RadPane pane = FindOpenPane(id);
            if (pane == null)
            {
                return false;
            }
            pane.IsSelected = true;
            return true;
        }

        /// <summary>
        /// The open pane whose view model edits the element with this ID; null when none does.
        /// </summary>
        private RadPane FindOpenPane(string id)
        {
            return paneGroupDocumentHost.Items.OfType<RadPane>().FirstOrDefault(x => x.DataContext is BaseViewModel && !string.IsNullOrEmpty(id) && (x.DataContext as BaseViewModel).ID == id);
        }

        /// <summary>
        /// Adds an editor pane to the document host and, if activate is set, selects it.
        /// </summary>
        private void OpenDocumentPane(RadPane pane, bool activate = true)
        {
            paneGroupDocumentHost.Items.Add(pane);
            if (activate)
            {
                pane.IsSelected = true;
            }
        }

        public void Cleanup()
        {
            Messenger.Default.Unregister(this);
        }
        #endregion

        #region Messages and menus
        /// <summary>
        /// The panes ask the shell, through these messages, to open, save, delete or close an
        /// element, to show an error, to save translations and to restore from history.
        /// </summary>
        private void RegisterMessages()
        {
            RequestOpenElementMessage.Register(this, OnRequestOpenElement);
            RequestSaveElementMessage.Register(this, OnRequestSaveElement);
            RequestDeleteElementMessage.Register(this, OnRequestDeleteElement);
            ClosePane.Register(this, OnClosePane);
            RaiseErrorMessage.Register(this, exception => new UserInfoDialog(exception));
            SaveTranslations.Register(this, translations => TranslationHandler.SaveTranslations(translations));
            RestoreFromHistory.Register(this, payload => Restore(payload, false));
            RestoreCopyFromHistory.Register(this, payload => Restore(payload, true));
        }

        /// <summary>
        /// Opens the element in its editor; an element given only by ID and type is read by the
        /// editor's DoOpen method.
        /// </summary>
        private void OnRequestOpenElement(ActionOnElementPayload payload)
        {
            string id = payload.ObjectToHandle != null ? payload.ObjectToHandle.ID : payload.ID;
            DoOpen(payload.ObjectToHandle != null ? FoldersViewModel.GetRealEntityType(payload.ObjectToHandle) : payload.Type, id, payload.Source);
        }

        private void DoOpen(PellalixEntityType entityType, string id, object sender)
        {
            switch (entityType)
            {
                case PellalixEntityType.Report:
                    DoOpenReport(sender, id, true);
                    break;
                case PellalixEntityType.TileTemplate:
                    DoOpenTileTemplate(sender, id, true);
                    break;
                case PellalixEntityType.Query:
                    DoOpenMdxQuery(sender, id, true);
                    break;
                case PellalixEntityType.DatabaseQuery:
                    DoOpenSqlQuery(sender, id, true);
                    break;
                case PellalixEntityType.AppInsightsQuery:
                    DoOpenAppInsightsQuery(sender, id, true);
                    break;
                case PellalixEntityType.DaxQuery:
                    DoOpenDaxQuery(sender, id, true);
                    break;
                case PellalixEntityType.Filter:
                case PellalixEntityType.DateFilter:
                case PellalixEntityType.ParameterFilter:
                    DoOpenFilter(sender, id, true);
                    break;
                case PellalixEntityType.ContextFilter:
                    DoOpenContextFilter(sender, id, true);
                    break;
                case PellalixEntityType.Image:
                    DoOpenImage(sender, id, true);
                    break;
                case PellalixEntityType.Menu:
                case PellalixEntityType.MenuGroup:
                    DoOpenMenuGroup(sender, id, true);
                    break;
                case PellalixEntityType.ReportContainer:
                    DoOpenReportContainer(sender, id, true);
                    break;
                case PellalixEntityType.TemplateGroup:
                    DoOpenTemplateGroup(sender, id, true);
                    break;
            }
        }

        /// <summary>
        /// Saves the element through the pane that edits it.
        /// </summary>
        private void OnRequestSaveElement(ActionOnElementPayload payload)
        {
            RadPane pane = FindOpenPane(payload.ObjectToHandle != null ? payload.ObjectToHandle.ID : payload.ID);
            if (pane != null)
            {
                SavePane(pane);
            }
        }

        /// <summary>
        /// Deletes the element itself, which need not be the one its pane edits (an image that got a
        /// new ID is deleted under its old one).
        /// </summary>
        private void OnRequestDeleteElement(ActionOnElementPayload payload)
        {
            switch (payload.ObjectToHandle)
            {
                case Report report:
                    DoDeleteReport(report);
                    break;
                case TileTemplate tileTemplate:
                    DoDeleteTileTemplate(tileTemplate);
                    break;
                case QueryDefinition query:
                    DoDeleteQuery(query);
                    break;
                case DatabaseQueryDefinition sqlQuery:
                    DoDeleteSqlQuery(sqlQuery);
                    break;
                case AppInsightsQueryDefinition appInsightsQuery:
                    DoDeleteAppInsightsQuery(appInsightsQuery);
                    break;
                case DaxQueryDefinition daxQuery:
                    DoDeleteDaxQuery(daxQuery);
                    break;
                case Filter filter:
                    DoDeleteFilter(filter);
                    break;
                case ContextFilter contextFilter:
                    DoDeleteContextFilter(contextFilter);
                    break;
                case Image image:
                    DoDeleteImage(image);
                    break;
                case MenuGroup menuGroup:
                    DoDeleteMenuGroup(menuGroup);
                    break;
                case ReportContainer reportContainer:
                    DoDeleteReportContainer(reportContainer);
                    break;
                case TemplateGroup templateGroup:
                    DoDeleteTemplateGroup(templateGroup);
                    break;
            }
        }

        private void OnClosePane(object pane)
        {
            RadPane radPane = pane as RadPane;
            if (radPane != null && paneGroupDocumentHost.Items.Contains(radPane))
            {
                paneGroupDocumentHost.RemovePane(radPane);
            }
        }

        /// <summary>
        /// Restores the revision of the history entry, which the engine keeps for queries (of every
        /// kind, as Query) and template groups: in place, after which the element's pane is opened
        /// again, or as a copy, which is opened beside it, in the editor of the element's kind.
        /// </summary>
        private void Restore(RestoreFromHistoryPayload payload, bool asCopy)
        {
            BaseViewModel viewModel = payload.ViewModel as BaseViewModel;
            string id = viewModel?.ID ?? payload.History.Id;
            PellalixEntityType entityType = viewModel?.PellalixBaseElement != null ? FoldersViewModel.GetRealEntityType(viewModel.PellalixBaseElement) : payload.ElementType;
            bool isQuery = payload.ElementType == PellalixEntityType.Query;
            if (!isQuery && payload.ElementType != PellalixEntityType.TemplateGroup)
            {
                new UserInfoDialog("Restoring from history is not possible for a " + payload.ElementType + ".", "Restore from history", UserDialogTypes.UserInformation);
                return;
            }

            string restoredId;
            if (asCopy)
            {
                restoredId = isQuery ? CurrentProvider.RestoreQueryCopyFromHistory(id, payload.History.RevisionDate) : CurrentProvider.RestoreTemplateGroupCopyFromHistory(id, payload.History.RevisionDate);
            }
            else
            {
                bool restored = isQuery ? CurrentProvider.RestoreQueryFromHistory(id, payload.History.RevisionDate) : CurrentProvider.RestoreTemplateGroupFromHistory(id, payload.History.RevisionDate);
                restoredId = restored ? id : null;
                if (restored)
                {
                    OnClosePane(FindOpenPane(id));
                }
            }

            if (string.IsNullOrEmpty(restoredId))
            {
                new UserInfoDialog("Could not restore the revision." + Environment.NewLine + CurrentProvider.SQLErrorMessage, "Restore from history", UserDialogTypes.UserError);
                return;
            }
            DoOpen(entityType, restoredId, null);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            CloseApplication();
        }

        private void mnuExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void mnuDelete_Click(object sender, RoutedEventArgs e)
        {
            DeletePane(paneGroupDocumentHost.SelectedPane);
        }

        private void mnuNewTemplateGroup_Click(object sender, RoutedEventArgs e)
        {
            CreateNewTemplateGroup(null);
        }

        private void mnuAdministration_Click(object sender, RoutedEventArgs e)
        {
            DoOpenAdministration();
        }

        private void mnuTranslations_Click(object sender, RoutedEventArgs e)
        {
            DoOpenTranslations();
        }

        /// <summary>
        /// Roles live in the authorization service, not in the framework's folders, so the role to
        /// open is asked for by its ID.
        /// </summary>
        private void mnuRole_Click(object sender, RoutedEventArgs e)
        {
            EnterTextWindow window = new EnterTextWindow("Open role", "Role ID:");
            if (window.ShowDialog() == true && !string.IsNullOrWhiteSpace(window.EnteredText))
            {
                DoOpenRole(null, window.EnteredText, true);
            }
        }

        private void mnuCompareFrameworks_Click(object sender, RoutedEventArgs e)
        {
            DoOpenCompareFrameworks();
        }
        #endregion

        #region Queries
        /// <summary>
        /// Opens the MDX query in its editor, or selects its pane when it is open already.
        /// </summary>
        public void DoOpenMdxQuery(object sender, string id, bool activate)
        {
            if (SelectOpenPane(id))
            {
                return;
            }

            QueryDefinition query = GetQueryToOpen<QueryDefinition>(id);
            if (query != null)
            {
                OpenDocumentPane(new QueryBuilderView(new QueryBuilderViewModel(query, CurrentProvider)), activate);
            }
        }

        public void DoOpenSqlQuery(object sender, string id, bool activate)
        {
            if (SelectOpenPane(id))
            {
                return;
            }

            DatabaseQueryDefinition query = GetQueryToOpen<DatabaseQueryDefinition>(id);
            if (query != null)
            {
                OpenDocumentPane(new DatabaseQueryBuilderView(new DatabaseQueryBuilderViewModel(query, CurrentProvider)), activate);
            }
        }

        /// <summary>
        /// A stored DAX query opens in the second DAX editor: the engine builds the DAX from the
        /// axes and query members that editor edits.
        /// </summary>
        public void DoOpenDaxQuery(object sender, string id, bool activate)
        {
            if (SelectOpenPane(id))
            {
                return;
            }

            DaxQueryDefinition query = GetQueryToOpen<DaxQueryDefinition>(id);
            if (query != null)
            {
                OpenDocumentPane(new global::Pellalix.Designer.Modules.DaxQueryBuilderV2.DaxQueryBuilderViewV2(new global::Pellalix.Designer.Modules.DaxQueryBuilderV2.DaxQueryBuilderViewModelV2(query, CurrentProvider)), activate);
            }
        }

        public void DoOpenAppInsightsQuery(object sender, string id, bool activate)
        {
            if (SelectOpenPane(id))
            {
                return;
            }

            AppInsightsQueryDefinition query = GetQueryToOpen<AppInsightsQueryDefinition>(id);
            if (query != null)
            {
                OpenDocumentPane(new AppInsightsQueryBuilderView(new AppInsightsQueryBuilderViewModel(query, CurrentProvider)), activate);
            }
        }

        /// <summary>
        /// A new MDX query in the default query folder, on the default Analysis Services
        /// connection.
        /// </summary>
        public void CreateNewQuery(object sender)
        {
            QueryDefinition query = new QueryDefinition();
            query.InitializeNewQuery();
            SetNewQueryFolderAndConnection(query, PellalixEntityType.Query, ServerTypes.AnalysisServices);
            OpenDocumentPane(new QueryBuilderView(new QueryBuilderViewModel(query, CurrentProvider)));
        }

        /// <summary>
        /// A new SQL query in the default SQL query folder, on the default database connection.
        /// </summary>
        public void CreateNewSqlQuery(object sender)
        {
            DatabaseQueryDefinition query = new DatabaseQueryDefinition();
            query.InitializeNewQuery();
            SetNewQueryFolderAndConnection(query, PellalixEntityType.DatabaseQuery, ServerTypes.DatabaseEngine);
            OpenDocumentPane(new DatabaseQueryBuilderView(new DatabaseQueryBuilderViewModel(query, CurrentProvider)));
        }

        private void SetNewQueryFolderAndConnection(CommonQueryDefinition query, PellalixEntityType entityType, ServerTypes serverType)
        {
            PellalixFolder folder = SolutionBrowser?.GetDefaultFolder(entityType);
            if (folder != null)
            {
                query.Folder = folder.ID;
            }
            query.Connection = Connections.FirstOrDefault(x => x.ServerType == serverType && x.IsDefault);
        }

        /// <summary>
        /// The stored query with this ID, connected to its connection; null, after telling the
        /// user, when there is no such query of this type.
        /// </summary>
        private T GetQueryToOpen<T>(string id) where T : CommonQueryDefinition
        {
            T query = null;
            try
            {
                query = CurrentProvider.GetQuery(id, Connections) as T;
            }
            catch (Exception ex)
            {
                log.LogError(ex, "Could not read query " + id);
            }

            if (query == null)
            {
                new UserInfoDialog("The query with ID '" + id + "' could not be found.", "Query not found", UserDialogTypes.UserInformation);
            }
            else
            {
                // Reading sets properties, which marks the element dirty.
                query.IsDirty = false;
            }
            return query;
        }
        #endregion

        #region Reports and tile templates
        /// <summary>
        /// Opens the report with this ID in its editor, or selects its editor when it is open. The
        /// report is read with its query's connection, so that its query can run.
        /// </summary>
        public void DoOpenReport(object sender, string id, bool activate)
        {
            if (SelectOpenPane(id))
            {
                return;
            }
            Report report = CurrentProvider.GetReport(id, true);
            if (report == null)
            {
                new UserInfoDialog("The report with ID '" + id + "' was not found.", "Report not found", UserDialogTypes.UserError);
                return;
            }
            // Reading sets properties, which marks the element dirty.
            report.IsDirty = false;
            OpenDocumentPane(new Modules.ReportBuilder.ReportBuilderView(new Modules.ReportBuilder.ReportBuilderViewModel(CurrentProvider, report)), activate);
        }

        /// <summary>
        /// Opens the tile template with this ID in its editor, or selects its editor when it is
        /// open.
        /// </summary>
        public void DoOpenTileTemplate(object sender, string id, bool activate)
        {
            if (SelectOpenPane(id))
            {
                return;
            }
            TileTemplate tileTemplate = CurrentProvider.GetTileTemplate(id);
            if (tileTemplate == null)
            {
                new UserInfoDialog("The tile template with ID '" + id + "' was not found.", "Tile template not found", UserDialogTypes.UserError);
                return;
            }
            tileTemplate.IsDirty = false;
            OpenDocumentPane(new Modules.TileTemplateBuilder.TileTemplateBuilderView(new Modules.TileTemplateBuilder.TileTemplateBuilderViewModel(CurrentProvider, tileTemplate)), activate);
        }

        /// <summary>
        /// Opens a new, unsaved report in its editor.
        /// </summary>
        public void CreateNewReport(object sender)
        {
            Report report = new Report();
            report.InitializeNewPresenterContainer();
            report.Folder = SolutionBrowser?.GetDefaultFolder(PellalixEntityType.Report)?.ID;
            OpenDocumentPane(new Modules.ReportBuilder.ReportBuilderView(new Modules.ReportBuilder.ReportBuilderViewModel(CurrentProvider, report)));
        }

        /// <summary>
        /// The builder of the open report with this ID; null when it is not open.
        /// </summary>
        public Modules.ReportBuilder.ReportBuilderViewModel GetReportBuilderViewModel(string reportId)
        {
            return paneGroupDocumentHost.Items.OfType<RadPane>().Select(x => x.DataContext as Modules.ReportBuilder.ReportBuilderViewModel).FirstOrDefault(x => x != null && x.ReportDefinition.ID == reportId);
        }

        /// <summary>
        /// The report edited in the selected editor pane; null when that pane edits no report.
        /// </summary>
        public static Report GetReport()
        {
            return Modules.ReportBuilder.General.ColumnDefinitions.GetReportBuilderViewModel()?.ReportDefinition;
        }
        #endregion

        #region Report containers, filters, menus, roles and images
        public void DoOpenReportContainer(object sender, string id, bool activate)
        {
            if (SelectOpenPane(id))
            {
                return;
            }

            ReportContainer reportContainer = CurrentProvider.GetReportContainer(id);
            if (reportContainer == null)
            {
                new UserInfoDialog("The report container with ID '" + id + "' was not found.", "Report container not found", UserDialogTypes.UserError);
                return;
            }
            // Reading sets properties, which marks the element dirty.
            reportContainer.IsDirty = false;
            OpenDocumentPane(new Modules.ReportContainerBuilder.ReportContainerBuilderView(new Modules.ReportContainerBuilder.ReportContainerBuilderViewModel(CurrentProvider, reportContainer)), activate);
        }

        /// <summary>
        /// The filter is read with its query's connection, so that its query can run.
        /// </summary>
        public void DoOpenFilter(object sender, string id, bool activate)
        {
            if (SelectOpenPane(id))
            {
                return;
            }

            Filter filter = CurrentProvider.GetFilter(id, true);
            if (filter == null)
            {
                new UserInfoDialog("The filter with ID '" + id + "' was not found.", "Filter not found", UserDialogTypes.UserError);
                return;
            }
            filter.IsDirty = false;
            OpenDocumentPane(new Modules.FilterBuilder.FilterBuilderView(new Modules.FilterBuilder.FilterBuilderViewModel(CurrentProvider, filter)), activate);
        }

        public void DoOpenContextFilter(object sender, string id, bool activate)
        {
            if (SelectOpenPane(id))
            {
                return;
            }

            ContextFilter contextFilter = CurrentProvider.GetContextFilter(id);
            if (contextFilter == null)
            {
                new UserInfoDialog("The context filter with ID '" + id + "' was not found.", "Context filter not found", UserDialogTypes.UserError);
                return;
            }
            contextFilter.IsDirty = false;
            OpenDocumentPane(new Modules.ContextFilterBuilder.ContextFilterBuilderView(new Modules.ContextFilterBuilder.ContextFilterBuilderViewModel(CurrentProvider, contextFilter)), activate);
        }

        public void DoOpenMenuGroup(object sender, string id, bool activate)
        {
            if (SelectOpenPane(id))
            {
                return;
            }

            MenuGroup menuGroup = CurrentProvider.GetMenuGroup(id);
            if (menuGroup == null)
            {
                new UserInfoDialog("The menu with ID '" + id + "' was not found.", "Menu not found", UserDialogTypes.UserError);
                return;
            }
            menuGroup.IsDirty = false;
            OpenDocumentPane(new Modules.MenuBuilder.MenuBuilderView(new Modules.MenuBuilder.MenuBuilderViewModel(CurrentProvider, GetAuthorizationServiceProvider(), menuGroup)), activate);
        }

        public void DoOpenImage(object sender, string id, bool activate)
        {
            if (SelectOpenPane(id))
            {
                return;
            }

            Image image = CurrentProvider.GetImage(id);
            if (image == null)
            {
                new UserInfoDialog("The image with ID '" + id + "' was not found.", "Image not found", UserDialogTypes.UserError);
                return;
            }
            image.IsDirty = false;
            OpenDocumentPane(new Modules.Images.ImageBuilderView(new Modules.Images.ImageBuilderViewModel(CurrentProvider, image)), activate);
        }

        /// <summary>
        /// Roles are kept by the authorization service of the Pellalix server, so a role opens only
        /// while the designer is connected to one; its data is read once the pane is open.
        /// </summary>
        public void DoOpenRole(object sender, string id, bool activate)
        {
            if (SelectOpenPane(id))
            {
                return;
            }

            global::Pellalix.Designer.Providers.AuthorizationService.AuthorizationServiceProvider authorizationServiceProvider = GetAuthorizationServiceProvider();
            if (authorizationServiceProvider == null)
            {
                new UserInfoDialog("Roles are kept by the authorization service of a Pellalix server, and the designer is connected to none.", "No authorization service", UserDialogTypes.UserError);
                return;
            }

            Role role = authorizationServiceProvider.GetRoles()?.FirstOrDefault(x => x.RoleId == id);
            if (role == null)
            {
                new UserInfoDialog("The role '" + id + "' was not found.", "Role not found", UserDialogTypes.UserError);
                return;
            }
            Modules.Roles.RoleBuilderViewModel viewModel = new Modules.Roles.RoleBuilderViewModel(CurrentProvider, authorizationServiceProvider, role);
            OpenDocumentPane(new Modules.RoleBuilder.RoleBuilderView(viewModel), activate);
            _ = viewModel.GetRoleDataAsync();
        }

        /// <summary>
        /// A new image needs its picture, so the file is asked for first; a cancelled dialog or a
        /// file of unknown type creates nothing.
        /// </summary>
        public void CreateNewImage(object sender)
        {
            Image image = new Image();
            image.InitializeNewImage();
            Modules.Images.ImageBuilderViewModel viewModel = new Modules.Images.ImageBuilderViewModel(CurrentProvider, image);
            if (!UserControls.ImageBuilder.OpenImageFile(viewModel))
            {
                return;
            }
            viewModel.Folder = SolutionBrowser?.GetDefaultFolder(PellalixEntityType.Image);
            OpenDocumentPane(new Modules.Images.ImageBuilderView(viewModel));
        }

        public void CreateNewFilter(object sender)
        {
            Filter filter = new Filter();
            filter.Caption = "<<New Filter>>";
            filter.Name = "<<New Filter>>";
            filter.IsNew = true;
            filter.Folder = SolutionBrowser?.GetDefaultFolder(PellalixEntityType.Filter)?.ID;
            OpenDocumentPane(new Modules.FilterBuilder.FilterBuilderView(new Modules.FilterBuilder.FilterBuilderViewModel(CurrentProvider, filter)));
        }

        public void CreateNewMenuGroup(object sender)
        {
            MenuGroup menuGroup = new MenuGroup();
            menuGroup.InitializeNewMenuGroup();
            menuGroup.Folder = SolutionBrowser?.GetDefaultFolder(PellalixEntityType.MenuGroup)?.ID;
            OpenDocumentPane(new Modules.MenuBuilder.MenuBuilderView(new Modules.MenuBuilder.MenuBuilderViewModel(CurrentProvider, GetAuthorizationServiceProvider(), menuGroup)));
        }

        public void CreateNewReportContainer(object sender)
        {
            ReportContainer reportContainer = new ReportContainer();
            reportContainer.Caption = "<<New Report Container>>";
            reportContainer.Name = "<<New Report Container>>";
            reportContainer.IsNew = true;
            reportContainer.Folder = SolutionBrowser?.GetDefaultFolder(PellalixEntityType.ReportContainer)?.ID;
            OpenDocumentPane(new Modules.ReportContainerBuilder.ReportContainerBuilderView(new Modules.ReportContainerBuilder.ReportContainerBuilderViewModel(CurrentProvider, reportContainer)));
        }

        /// <summary>
        /// The authorization service of the Pellalix server; null when the designer is connected to
        /// no server.
        /// </summary>
        private global::Pellalix.Designer.Providers.AuthorizationService.AuthorizationServiceProvider GetAuthorizationServiceProvider()
        {
            return PellalixClient == null ? null : new global::Pellalix.Designer.Providers.AuthorizationService.AuthorizationServiceProvider(PellalixClient);
        }
        #endregion

        #region Administration and tools
        /// <summary>
        /// Opens the Administration pane, or selects it when it is open.
        /// </summary>
        public void DoOpenAdministration()
        {
            if (SelectOpenPane<Modules.Administration.AdministrationView>())
            {
                return;
            }
            OpenDocumentPane(new Modules.Administration.AdministrationView(new Modules.Administration.AdministrationViewModel(CurrentProvider)));
        }

        /// <summary>
        /// Selects the global variables tab of the Administration pane, opening the pane first.
        /// </summary>
        public void SelectGlobalSettings()
        {
            SelectAdministrationTab(view => view.tabItemGlobalVariables);
        }

        public void SelectFilterGroups()
        {
            SelectAdministrationTab(view => view.tabItemFilterGroups);
        }

        public void SelectInputDefinitions()
        {
            SelectAdministrationTab(view => view.tabItemInputDefinitions);
        }

        private void SelectAdministrationTab(Func<Modules.Administration.AdministrationView, TabItem> tab)
        {
            DoOpenAdministration();
            tab(paneGroupDocumentHost.Items.OfType<Modules.Administration.AdministrationView>().First()).IsSelected = true;
        }

        public bool DoSaveAdministration(Modules.Administration.AdministrationViewModel viewModel)
        {
            return viewModel.Save();
        }

        public void DoOpenTemplateGroup(object sender, string id, bool activate)
        {
            if (SelectOpenPane(id))
            {
                return;
            }

            TemplateGroup templateGroup = CurrentProvider.GetTemplateGroup(id);
            if (templateGroup == null)
            {
                new UserInfoDialog("The template group with ID '" + id + "' was not found.", "Open template group", UserDialogTypes.UserExclamation);
                return;
            }
            OpenTemplateGroupPane(templateGroup, activate);
        }

        /// <summary>
        /// Opens a new template group without a folder: its first save puts it in the Public folder
        /// under the default folder for template groups, or in that folder itself
        /// (FrameworkDbProvider.SaveTemplateGroup).
        /// </summary>
        public void CreateNewTemplateGroup(object sender)
        {
            TemplateGroup templateGroup = new TemplateGroup();
            templateGroup.InitializeNewTemplateGroup();
            OpenTemplateGroupPane(templateGroup, true);
        }

        /// <summary>
        /// Opens the Compare frameworks pane, or selects it when it is open.
        /// </summary>
        public void DoOpenCompareFrameworks()
        {
            if (SelectOpenPane<Modules.CompareFrameworks.CompareFrameworksView>())
            {
                return;
            }
            OpenDocumentPane(new Modules.CompareFrameworks.CompareFrameworksView(new Modules.CompareFrameworks.CompareFrameworksViewModel(CurrentProvider)));
        }

        /// <summary>
        /// Selects the open pane of this type (the tools open one pane each); false when none is open.
        /// </summary>
        private bool SelectOpenPane<T>() where T : RadPane
        {
            T pane = paneGroupDocumentHost.Items.OfType<T>().FirstOrDefault();
            if (pane == null)
            {
                return false;
            }
            pane.IsSelected = true;
            return true;
        }

        private void OpenTemplateGroupPane(TemplateGroup templateGroup, bool activate)
        {
            Modules.TemplateGroup.ViewModels.TemplateGroupBuilderViewModel viewModel = new Modules.TemplateGroup.ViewModels.TemplateGroupBuilderViewModel(CurrentProvider);
            viewModel.OpenTemplateGroup(templateGroup);
            OpenDocumentPane(new Modules.TemplateGroupBuilder.TemplateGroupBuilderView(viewModel), activate);
        }

        private Modules.Translations.ViewModels.TranslationsViewModel _translationHandler;

        /// <summary>
        /// The framework's translations, read on first use; the Translations pane edits this same
        /// instance, and the converters show captions through it.
        /// </summary>
        public Modules.Translations.ViewModels.TranslationsViewModel TranslationHandler
        {
            get
            {
                if (_translationHandler == null)
                {
                    _translationHandler = new Modules.Translations.ViewModels.TranslationsViewModel(CurrentProvider);
                }
                return _translationHandler;
            }
        }

        /// <summary>
        /// Opens the Translations pane, or selects it when it is open.
        /// </summary>
        public void DoOpenTranslations()
        {
            if (SelectOpenPane<Modules.Translations.TranslationsView>())
            {
                return;
            }
            OpenDocumentPane(new Modules.Translations.TranslationsView(TranslationHandler));
        }

        /// <summary>
        /// Saves the new and changed translations; true when all of them were saved.
        /// </summary>
        public bool DoSaveTranslations(Modules.Translations.ViewModels.TranslationsViewModel viewModel)
        {
            bool saved = true;
            foreach (Translation translation in viewModel.Translations.Where(x => x.IsNew || x.IsDirty).ToList())
            {
                if (!DoSave(translation, () => viewModel.SaveTranslation(translation)))
                {
                    saved = false;
                }
            }
            return saved;
        }
        #endregion
    }
}
