/*
 * Decides which designer elements may be dropped onto which targets. It also passes reference
 * deletions and changes to the open builder panes by parent ID, builds the initial pane layout and
 * loads the recent-objects list from user settings. The bottom query panes are shown or hidden as
 * the selected document changes. The shared state is the shell's pane groups, `CurrentProvider`,
 * `_recentObjects` and the solution browser fields. `CreateInitialShell` fills the panes, hides
 * the bottom group and only then subscribes the selection handler, which shows that group again
 * for query documents.
 */
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.ReportDefinition.Containers;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.Image;
using LannoRio.Pellalix.Engine.ReportDefinition.Menu;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup;
using Pellalix.Common;
using Pellalix.Common.Configuration;
using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Designer.Modules.ConnectionBrowser;
using Pellalix.Designer.Modules.DaxQueryBuilderV2;
using LannoRio.Pellalix.Designer.Modules.FilterBuilder;
using LannoRio.Pellalix.Designer.Modules.QueryBuilder;
using LannoRio.Pellalix.Designer.Modules.QueryResults;
using LannoRio.Pellalix.Designer.Modules.ReportBuilder;
using LannoRio.Pellalix.Designer.Modules.ReportContainerBuilder;
using LannoRio.Pellalix.Designer.Modules.SolutionBrowser;
using LannoRio.Pellalix.Designer.Modules.TileTemplateBuilder;
using Pellalix.Designer.Providers;
using Telerik.Windows.Controls;

using System;
using System.Windows;
using LannoRio.Pellalix.Engine.Messages;
using LannoRio.Pellalix.Engine.General;
using UserControlMessages = LannoRio.Pellalix.Engine.Messages.UserControlMessages;

namespace LannoRio.Pellalix.Designer
{
    /// <summary>
    /// Interaction logic for Shell.xaml
    /// </summary>
    public partial class Shell : Window
    {
        /// <summary>
        /// Checks a drop of `source` onto `target`. Dropping a system element onto a non-system
        /// target is refused with a warning dialog, with two exceptions: a Filter, DateFilter or
        /// ContextFilter may go onto a ReportContainer or Report, and a ReportContainer may go onto
        /// a MenuGroup. Any system target is refused when the main shell disallows editing system
        /// elements. For example, a system DateFilter onto a non-system Report is allowed, while a
        /// system Report onto a non-system Report is refused.
        /// </summary>
        static public bool AllowDropElements(IPellalixBaseElement source, IPellalixBaseElement target)
        {
            // A null target allows the drop at once, and `source` is never examined in that case.
            if (target == null)
                return true;

            var allow = true;
            if (!target.IsSystemElement && source.IsSystemElement)
            {
                // `&&` binds tighter than `||`, so this reads as (filter kind AND report or
                // container target) OR (container AND menu group).
                allow = (source.EntityType == PellalixEntityType.Filter || source.EntityType == PellalixEntityType.DateFilter || source.EntityType == PellalixEntityType.ContextFilter) && (target.EntityType == PellalixEntityType.ReportContainer || target.EntityType == PellalixEntityType.Report) ||
                     (source.EntityType == PellalixEntityType.ReportContainer && target.EntityType == PellalixEntityType.MenuGroup);

                // The dialog appears only for this refusal; the system-target refusal below
                // returns false silently.
                if (!allow)
                {
                    new UserInfoDialog(CannotDropThisSystemElementHere, "Illegal drop", UserDialogTypes.UserExclamation);
                }
            }

            // This runs after the first check and can override an allowed result. The method is
            // static, so the setting is read from `App.MainShell` rather than from any particular
            // shell instance.
            if (target.IsSystemElement && !(Application.Current as App).MainShell.AllowEditSystemElements)
            {
                allow = false; 
            }

            return allow;
        }

        /// <summary>
        /// Overload for report links: a system link onto any non-system target is always refused
        /// with the warning, because no entity-type exceptions apply. System targets follow the
        /// same edit-permission rule as the element overload.
        /// </summary>
        static public bool AllowDropElements(ReportLink source, IPellalixBaseElement target)
        {
            if (target == null)
                return true;

            var allow = true;
            if (!target.IsSystemElement && source.IsSystemElement)
            {
                allow = false;
                new UserInfoDialog(CannotDropThisSystemElementHere, "Illegal drop", UserDialogTypes.UserExclamation);
            }

            if (target.IsSystemElement && !(Application.Current as App).MainShell.AllowEditSystemElements)
            {
                allow = false;
            }

            return allow;
        }

        /// <summary>
        /// Builds `server\catalog` from a connection string whose first `;` segment holds `Data
        /// Source=` and whose second holds ` Initial Catalog=`. For example, "Data Source=srv;
        /// Initial Catalog=db" splits into "Data Source=srv" and " Initial Catalog=db", giving
        /// "srv\db". Any exception, such as a null string or fewer than two segments, is swallowed
        /// and an empty string is returned.
        /// </summary>
        private string GetDataSourceFromConnectionString(string connectionString)
        {
            var parsedConnectionString = string.Empty;

            try
            {
                var connStringParts = connectionString.Split(';');
                var ip = GetPart(connStringParts[0], "Data Source=");
                // The prefix starts with a space because splitting on `;` leaves the space that
                // followed the semicolon at the front of the second segment.
                var catalog = GetPart(connStringParts[1], " Initial Catalog=");

                parsedConnectionString = ip + "\\" + catalog;
            }
            catch (Exception)
            {
            }

            return parsedConnectionString;
        }
        /// <summary>
        /// Returns everything after the first occurrence of `prefix` in the segment, so the segment
        /// is expected to contain that prefix.
        /// </summary>
        private static string GetPart(string connectionString, string prefix)
        {
            int delimiterIndex = connectionString.IndexOf(prefix) + prefix.Length;
            return connectionString.Substring(delimiterIndex);
        }

        /// <summary>
        /// Passes a deletion to every open document pane whose builder's definition ID equals
        /// `parentId`. Several matching panes each receive it. The report builder test is a
        /// separate `if`, while the tile template, report container and filter builders form one
        /// `else if` chain; pane types outside these four are ignored.
        /// </summary>
        internal void DeleteElementReference(string parentId, PellalixEntityType type, string id)
        {
            foreach (RadPane pane in paneGroupDocumentHost.Items)
            {
                if(pane.DataContext is ReportBuilderViewModel)
                {
                    var viewModel = pane.DataContext as ReportBuilderViewModel; if (viewModel == null) return;
                    if (viewModel.ReportDefinition.ID.Equals(parentId))
                    {
                        viewModel.DeleteElementReference(type, id);
                    }
                }
                if (pane.DataContext is TileTemplateBuilderViewModel)
                {
                    var viewModel = pane.DataContext as TileTemplateBuilderViewModel; if (viewModel == null) return;
                    if (viewModel.TileTemplateDefinition.ID.Equals(parentId))
                    {
                        viewModel.DeleteElementReference(type, id);
                    }
                }
                else if (pane.DataContext is ReportContainerBuilderViewModel)
                {
                    var viewModel = pane.DataContext as ReportContainerBuilderViewModel; if (viewModel == null) return;
                    if (viewModel.ReportContainerDefinition.ID.Equals(parentId))
                    {
                        viewModel.DeleteElementReference(type, id);
                    }
                }
                else if (pane.DataContext is FilterBuilderViewModel)
                {
                    var viewModel = pane.DataContext as FilterBuilderViewModel; if (viewModel == null) return;
                    if (viewModel.FilterDefinition.ID.Equals(parentId))
                    {
                        viewModel.DeleteElementReference(type, id);
                    }
                }
            }
        }
        /// <summary>
        /// Mirrors `DeleteElementReference` but passes the replacement `element` for reference
        /// `id`. It uses the same pane matching by `parentId` and the same `if` / `else if` layout.
        /// </summary>
        internal void ChangeElementReference(string parentId, string id, IPellalixBaseElement element)
        {
            foreach (RadPane pane in paneGroupDocumentHost.Items)
            {
                if (pane.DataContext is ReportBuilderViewModel)
                {
                    var viewModel = pane.DataContext as ReportBuilderViewModel; if (viewModel == null) return;
                    if (viewModel.ReportDefinition.ID.Equals(parentId))
                    {
                        viewModel.ChangeElementReference(id, element);
                    }
                }
                if (pane.DataContext is TileTemplateBuilderViewModel)
                {
                    var viewModel = pane.DataContext as TileTemplateBuilderViewModel; if (viewModel == null) return;
                    if (viewModel.TileTemplateDefinition.ID.Equals(parentId))
                    {
                        viewModel.ChangeElementReference(id, element);
                    }
                }
                else if (pane.DataContext is ReportContainerBuilderViewModel)
                {
                    var viewModel = pane.DataContext as ReportContainerBuilderViewModel; if (viewModel == null) return;
                    if (viewModel.ReportContainerDefinition.ID.Equals(parentId))
                    {
                        viewModel.ChangeElementReference(id, element);
                    }
                }
                else if (pane.DataContext is FilterBuilderViewModel)
                {
                    var viewModel = pane.DataContext as FilterBuilderViewModel; if (viewModel == null) return;
                    if (viewModel.FilterDefinition.ID.Equals(parentId))
                    {
                        viewModel.ChangeElementReference(id, element);
                    }
                }
            }
        }

        #region Properties
        /// <summary>
        /// Returns the first selected pane in the document host, or null when none is selected. The
        /// result is typed as object, so callers must cast it.
        /// </summary>
        public object CurrentContent
        {
            get
            {
                foreach (RadPane item in paneGroupDocumentHost.Items)
                {
                    if (item.IsSelected)
                    {
                        return item;
                    }
                }
                return null;
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Sets up the startup layout. The connection and solution browsers are skipped when
        /// `AllowStandardUseOfDesigner` is false. The four query-language panes are created with
        /// their view models kept in properties, then the two result panes are added. Finally the
        /// recent-objects list is loaded from settings.
        /// </summary>
        private void CreateInitialShell()
        {
            //  fill in items at startup
            AddConnectionBrowserView(paneGroupLeft); AddSolutionBrowserView(paneGroupRight);
            MdxViewModel = AddMdxView(paneGroupBottom);
            SqlViewModel = AddSqlView(paneGroupBottom);
            KqlViewModel = AddKqlView(paneGroupBottom);
            DaxViewModel = AddDaxView(paneGroupBottom);
            AddResultSerializedView(paneGroupBottom);
            AddResultBrowsableView(paneGroupBottom);

            // The bottom panes start hidden. They are shown only by the selection handler when a
            // query builder document is selected.
            paneGroupBottom.HideAllPanes();

            // The subscription comes after the initial hide, so the startup layout is not changed
            // by selection events raised while the panes are being added.
            paneGroupDocumentHost.SelectionChanged += paneGroupDocumentHost_SelectionChanged;

            PopulateRecentObjects();
        }
        /// <summary>
        /// Rebuilds `_recentObjects` from user settings, where each entry has the form
        /// `Type|ID|Caption` with an optional fourth `|Name` field. For example,
        /// "Report|42|Sales|SalesReport" gives a Report with ID "42", Caption "Sales" and Name
        /// "SalesReport". Each entry needs at least three fields, and Name is set only when there
        /// are exactly four. Objects are placeholder definitions that carry only these identifying
        /// values.
        /// </summary>
        private void PopulateRecentObjects()
        {
            // The list is read from the user-scope settings under this key.
            var parts = ConfigurationFile.GetSettingList(Source.User, "LannoRio.Pellalix.Server.RecentObjects");

            if (parts.Count > 0)
            {
                foreach (var item in parts)
                {
                    var parts1 = item.Split('|');

                    // The first field must name a PellalixEntityType.
                    var type = global::Pellalix.Common.Utilities.Utilities.StringToEnum<PellalixEntityType>(parts1[0]);
                    // Application entries and any type without a case here are read but not added.
                    switch (type)
                    {
                        case PellalixEntityType.Query:
                            var query = new QueryDefinition();
                            query.ID = parts1[1];
                            query.Caption = parts1[2];
                            if (parts1.Length == 4)
                                query.Name = parts1[3];
                            _recentObjects.Add(query);
                            break;

                        case PellalixEntityType.DatabaseQuery:
                            var sqlQuery = new DatabaseQueryDefinition();
                            sqlQuery.ID = parts1[1];
                            sqlQuery.Caption = parts1[2];
                            if (parts1.Length == 4)
                                sqlQuery.Name = parts1[3];
                            _recentObjects.Add(sqlQuery);
                            break;

                        case PellalixEntityType.AppInsightsQuery:
                            var appInsightsQueryQuery = new AppInsightsQueryDefinition();
                            appInsightsQueryQuery.ID = parts1[1];
                            appInsightsQueryQuery.Caption = parts1[2];
                            if (parts1.Length == 4)
                                appInsightsQueryQuery.Name = parts1[3];
                            _recentObjects.Add(appInsightsQueryQuery);
                            break;

                        case PellalixEntityType.DaxQuery:
                            var daxQuery = new DaxQueryDefinition();
                            daxQuery.ID = parts1[1];
                            daxQuery.Caption = parts1[2];
                            if (parts1.Length == 4)
                                daxQuery.Name = parts1[3];
                            _recentObjects.Add(daxQuery);
                            break;

                        case PellalixEntityType.Report:
                            var report = new Report();
                            report.ID = parts1[1];
                            report.Caption = parts1[2];
                            if (parts1.Length == 4)
                                report.Name = parts1[3];

                            _recentObjects.Add(report);
                            break;

                        case PellalixEntityType.ReportContainer:
                            var container = new ReportContainer();
                            container.ID = parts1[1];
                            container.Caption = parts1[2];
                            if (parts1.Length == 4)
                                container.Name = parts1[3];
                            
                            _recentObjects.Add(container);
                            break;

                        case PellalixEntityType.MenuGroup:
                            var menu = new MenuGroup();
                            menu.ID = parts1[1];
                            menu.Caption = parts1[2];
                            if (parts1.Length == 4)
                                menu.Name = parts1[3];

                            _recentObjects.Add(menu);
                            break;

                        // ParameterFilter entries are created as plain `Filter` objects, the same
                        // as Filter entries.
                        case PellalixEntityType.Filter:
                        case PellalixEntityType.ParameterFilter:
                            var filter = new Filter();
                            filter.ID = parts1[1];
                            filter.Caption = parts1[2];
                            if (parts1.Length == 4)
                                filter.Name = parts1[3];

                            _recentObjects.Add(filter);
                            break;

                        case PellalixEntityType.ContextFilter:
                            var contextFilter = new ContextFilter();
                            contextFilter.ID = parts1[1];
                            contextFilter.Caption = parts1[2];
                            if (parts1.Length == 4)
                                contextFilter.Name = parts1[3];

                            _recentObjects.Add(contextFilter);
                            break;

                        case PellalixEntityType.TileTemplate:
                            var tileTemplate = new TileTemplate();
                            tileTemplate.ID = parts1[1];
                            tileTemplate.Caption = parts1[2];
                            if (parts1.Length == 4)
                                tileTemplate.Name = parts1[3];

                            _recentObjects.Add(tileTemplate);
                            break;

                        case PellalixEntityType.Image:
                            var image = new Image();
                            image.ID = parts1[1];
                            image.Caption = parts1[2];
                            if (parts1.Length == 4)
                                image.Name = parts1[3];

                            _recentObjects.Add(image);
                            break;

                        case PellalixEntityType.TemplateGroup:
                            var templateGroup = new TemplateGroup();
                            templateGroup.ID = parts1[1];
                            templateGroup.Caption = parts1[2];
                            if (parts1.Length == 4)
                                templateGroup.Name = parts1[3];

                            _recentObjects.Add(templateGroup);
                            break;

                        case PellalixEntityType.Application:
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Shows the bottom panes whenever the selected document is one of the five query builder
        /// views, and hides them for any other document. For a query builder it broadcasts
        /// `QuerySelectedMessage` with that builder's definition and current result, so subscribers
        /// can show that query's output. The panes are shown before the message is sent.
        /// </summary>
        private void paneGroupDocumentHost_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (paneGroupDocumentHost.SelectedItem is QueryBuilderView || paneGroupDocumentHost.SelectedItem is DatabaseQueryBuilderView ||
                paneGroupDocumentHost.SelectedItem is AppInsightsQueryBuilderView || paneGroupDocumentHost.SelectedItem is DaxQueryBuilderView || paneGroupDocumentHost.SelectedItem is DaxQueryBuilderViewV2)
            {
                paneGroupBottom.ShowAllPanes();

                if (paneGroupDocumentHost.SelectedItem is QueryBuilderView)
                {
                    // If the view's DataContext is not the expected view model, the handler
                    // returns with the panes already shown and sends no message.
                    var view = paneGroupDocumentHost.SelectedItem as QueryBuilderView; if (view == null) return;
                    var viewModel = view.DataContext as QueryBuilderViewModel; if (viewModel == null) return;

                    UserControlMessages.QuerySelectedMessage.Send(new QuerySelectedPayload {QueryDefinition = viewModel.QueryDefinition, QueryResult = viewModel.QueryResult});
                }
                else if (paneGroupDocumentHost.SelectedItem is DatabaseQueryBuilderView)
                {
                    var view = paneGroupDocumentHost.SelectedItem as DatabaseQueryBuilderView; if (view == null) return;
                    var viewModel = view.DataContext as DatabaseQueryBuilderViewModel; if (viewModel == null) return;

                    UserControlMessages.QuerySelectedMessage.Send(new QuerySelectedPayload {QueryDefinition = viewModel.QueryDefinition, QueryResult = viewModel.QueryResult});
                }
                else if (paneGroupDocumentHost.SelectedItem is AppInsightsQueryBuilderView)
                {
                    var view = paneGroupDocumentHost.SelectedItem as AppInsightsQueryBuilderView; if (view == null) return;
                    var viewModel = view.DataContext as AppInsightsQueryBuilderViewModel; if (viewModel == null) return;

                    UserControlMessages.QuerySelectedMessage.Send(new QuerySelectedPayload {QueryDefinition = viewModel.QueryDefinition, QueryResult = viewModel.QueryResult});
                }
                else if (paneGroupDocumentHost.SelectedItem is DaxQueryBuilderView)
                {
                    var view = paneGroupDocumentHost.SelectedItem as DaxQueryBuilderView; if (view == null) return;
                    var viewModel = view.DataContext as DaxQueryBuilderViewModel; if (viewModel == null) return;

                    UserControlMessages.QuerySelectedMessage.Send(new QuerySelectedPayload {QueryDefinition = viewModel.QueryDefinition, QueryResult = viewModel.QueryResult});
                }
                else if (paneGroupDocumentHost.SelectedItem is DaxQueryBuilderViewV2)
                {
                    var view = paneGroupDocumentHost.SelectedItem as DaxQueryBuilderViewV2; if (view == null) return;
                    var viewModel = view.DataContext as DaxQueryBuilderViewModelV2; if (viewModel == null) return;

                    UserControlMessages.QuerySelectedMessage.Send(new QuerySelectedPayload {QueryDefinition = viewModel.QueryDefinition, QueryResult = viewModel.QueryResult});
                }
            }
            else
                paneGroupBottom.HideAllPanes();
        }

        /// <summary>
        /// The connection browser is created only in standard designer use. Its view model receives
        /// the current provider and this shell.
        /// </summary>
        private void AddConnectionBrowserView(RadPaneGroup pg)
        {
            if (!AllowStandardUseOfDesigner) return;

            var vm = new ConnectionBrowserViewModel(CurrentProvider, this);
            var view = new ConnectionBrowserView(vm);

            pg.Items.Add(view);
        }

        /// <summary>
        /// Creates the MDX pane bound to the current provider and returns its view model, which
        /// `CreateInitialShell` stores in `MdxViewModel`. The SQL, KQL and DAX helpers below follow
        /// the same pattern.
        /// </summary>
        private MdxViewModel AddMdxView(RadPaneGroup pg)
        {
            var vm = new MdxViewModel(CurrentProvider);
            var view = new MdxView(vm);

            pg.Items.Add(view);
            return vm;
        }
        /// <summary>
        /// Returns the view model so it can be kept in `SqlViewModel`.
        /// </summary>
        private SqlViewModel AddSqlView(RadPaneGroup pg)
        {
            var vm = new SqlViewModel(CurrentProvider);
            var view = new SqlView(vm);

            pg.Items.Add(view);
            return vm;
        }
        /// <summary>
        /// Returns the view model so it can be kept in `KqlViewModel`.
        /// </summary>
        private KqlViewModel AddKqlView(RadPaneGroup pg)
        {
            var vm = new KqlViewModel(CurrentProvider);
            var view = new KqlView(vm);

            pg.Items.Add(view);
            return vm;
        }
        /// <summary>
        /// Returns the view model so it can be kept in `DaxViewModel`.
        /// </summary>
        private DaxViewModel AddDaxView(RadPaneGroup pg)
        {
            var vm = new DaxViewModel(CurrentProvider);
            var view = new DaxView(vm);

            pg.Items.Add(view);
            return vm;
        }
        /// <summary>
        /// The result views take no provider, and their view models are not kept by the shell.
        /// </summary>
        private void AddResultSerializedView(RadPaneGroup pg)
        {
            var vm = new ResultSerializedViewModel();
            var view = new ResultSerializedView(vm);

            pg.Items.Add(view);
        }
        /// <summary>
        /// Same as the serialized result pane, but for the browsable result view.
        /// </summary>
        private void AddResultBrowsableView(RadPaneGroup pg)
        {
            var vm = new ResultBrowsableViewModel();
            var view = new ResultBrowsableView(vm);

            pg.Items.Add(view);
        }
        /// <summary>
        /// Stores the view and view model in fields so `RefreshSolutionBrowserViewModel` and
        /// `ShowSolutionBrowser` can reach them later. When standard use is off, nothing is created
        /// and the fields keep their earlier values.
        /// </summary>
        private void AddSolutionBrowserView(RadPaneGroup pg)
        {
            if (!AllowStandardUseOfDesigner) return;

            _solutionBrowserViewModel = new SolutionBrowserViewModel(CurrentProvider);
            _solutionBrowserViewModel.SolutionServerProvider = CurrentProvider;
            _solutionBrowserView = new SolutionBrowserView(_solutionBrowserViewModel);

            pg.Items.Add(_solutionBrowserView);
        }
        /// <summary>
        /// Points the existing solution browser at the current provider for both its solution
        /// server and framework database, and clears its folder view model. Nothing happens when no
        /// solution browser has been created.
        /// </summary>
        private void RefreshSolutionBrowserViewModel()
        {
            if (_solutionBrowserViewModel != null)
            {
                _solutionBrowserViewModel.SolutionServerProvider = CurrentProvider;
                _solutionBrowserViewModel.FrameworkDbProvider = CurrentProvider;
                _solutionBrowserViewModel.FoldersViewModel = null;
            }
        }
        #endregion

        /// <summary>
        /// Pins the solution browser pane, and needs the view created by `AddSolutionBrowserView`.
        /// </summary>
        public void ShowSolutionBrowser()
        {
            _solutionBrowserView.IsPinned = true;
        }
    }
}
