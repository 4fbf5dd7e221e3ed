using GalaSoft.MvvmLight.Messaging;
using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Engine.General;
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
            SettingsEngine = new SettingsEngine(CurrentProvider);

            string serverUrl = ConfigurationFile.GetSetting(Source.Server, "LannoRio.Pellalix.Server.LastUsedServer");
            if (!string.IsNullOrEmpty(serverUrl))
            {
                PellalixClient = new PellalixClient(serverUrl);
            }

            Connections = CurrentProvider.GetConnections(ServerTypes.Default);
            DocTypes = CurrentProvider.GetDocTypes();
            SystemColors = CurrentProvider.GetSystemColors();
            ColumnTypes = CurrentProvider.GetColumnTypes();
            Palettes = CurrentProvider.GetPalettes();
            InputDefinitions = CurrentProvider.GetInputDefinitions(false);
        }

        #region Framework
        /// <summary>
        /// The framework repository every pane reads and saves through.
        /// </summary>
        public FrameworkDbProvider CurrentProvider { get; private set; }

        public ISqlQuery SqlQuery { get; private set; }

        public SettingsEngine SettingsEngine { get; private set; }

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

        public IEnumerable<QueryConnection> Connections { get; private set; }

        public ObservableCollection<DocType> DocTypes { get; private set; }

        public List<SystemColor> SystemColors { get; private set; }

        public ObservableCollection<ColumnType> ColumnTypes { get; private set; }

        public List<Palette> Palettes { get; private set; }

        public ObservableCollection<InputDefinition> InputDefinitions { get; private set; }

        /// <summary>
        /// Reads the doc types again, after one was added.
        /// </summary>
        public void ClearDocTypes()
        {
            DocTypes = CurrentProvider.GetDocTypes();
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
        /// Runs the provider's save; a refused or failed save is shown with the provider's message.
        /// </summary>
        private bool DoSave(IPellalixBaseElement element, Func<bool> save)
        {
            try
            {
                if (save())
                {
                    return true;
                }
                new UserInfoDialog("Could not save '" + element.Name + "'." + Environment.NewLine + CurrentProvider.SQLErrorMessage, "Save failed", UserDialogTypes.UserError);
            }
            catch (Exception ex)
            {
                log.LogError(ex, "Could not save " + element.ID);
                new UserInfoDialog(ex, "Could not save '" + element.Name + "'", "Save failed");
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
            RadPane pane = paneGroupDocumentHost.Items.OfType<RadPane>().FirstOrDefault(x => x.DataContext is BaseViewModel && !string.IsNullOrEmpty(id) && (x.DataContext as BaseViewModel).ID == id);
            if (pane == null)
            {
                return false;
            }
            pane.IsSelected = true;
            return true;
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

        #region Queries
        #endregion

        #region Reports and tile templates
        /// <summary>
        /// Opens the report with this ID in its editor, or selects its editor when it is open.
        /// </summary>
        public void DoOpenReport(object sender, string id, bool activate)
        {
            if (SelectOpenPane(id))
            {
                return;
            }
            Report report = CurrentProvider.GetReport(id);
            if (report == null)
            {
                new UserInfoDialog("The report with ID '" + id + "' was not found.", "Open report", UserDialogTypes.UserInformation);
                return;
            }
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
                new UserInfoDialog("The tile template with ID '" + id + "' was not found.", "Open tile template", UserDialogTypes.UserInformation);
                return;
            }
            OpenDocumentPane(new Modules.TileTemplateBuilder.TileTemplateBuilderView(new Modules.TileTemplateBuilder.TileTemplateBuilderViewModel(CurrentProvider, tileTemplate)), activate);
        }

        /// <summary>
        /// Opens a new, unsaved report in its editor.
        /// </summary>
        public void CreateNewReport(object sender)
        {
            Report report = new Report();
            report.InitializeNewPresenterContainer();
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
            Shell shell = (Application.Current as App)?.MainShell;
            Modules.ReportBuilder.ReportBuilderViewModel viewModel = (shell?.paneGroupDocumentHost.SelectedItem as RadPane)?.DataContext as Modules.ReportBuilder.ReportBuilderViewModel;
            return viewModel?.ReportDefinition;
        }
        #endregion

        #region Report containers, filters, menus, roles and images
        #endregion

        #region Administration and tools
        #endregion
    }
}
