/*
 * Lets the user turn each column of a query result into a table column definition on the assigned
 * TablePresenter. The user chooses how each column is matched (by position, by member unique name,
 * or by a hierarchy's member) and what widths new columns get. On load the dialog fills the mode,
 * axis and hierarchy combo boxes; picking an alternative column axis refreshes the hierarchy list,
 * and picking Hierarchy mode enables it. OK builds the definitions from the chosen axis's query
 * result, skips any whose mode and query already exist on the presenter, and records the chosen
 * axis in SelectedAlternativeAxisId. Presenter must be set before the window loads, because
 * loading reads its report definition without a null check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using LannoRio.Pellalix.Engine.ReportDefinition.Common;
using LannoRio.Pellalix.Engine.ReportDefinition.ResultSections;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Result;
using LannoRio.Pellalix.Designer.Modules.ReportBuilder.General;
using Pellalix.Common.Logging;
using Microsoft.Extensions.Logging;
using Pellalix.Common.Utilities;
using Pellalix.Common;

namespace LannoRio.Pellalix.Designer.UserControls
    {
    /// <summary>
    /// Interaction logic for AutoGenerateColumns.xaml
    /// </summary>
    public partial class AutoGenerateColumns : Window
        {
        private ILogger<AutoGenerateColumns> log = Logging.LoggerFactory.CreateLogger<AutoGenerateColumns>();
        /// <summary>
        /// ID of the alternative column axis picked in cboAxes; it is set only by
        /// cboAxes_SelectionChanged and is passed to ColumnDefinitions.GetQueryResult when column
        /// axes exist.
        /// </summary>
        private string AlternativeColumnAxisId { get; set; }
        /// <summary>
        /// Column-valid alternative axes of the MDX query, filled on load; stays null when the
        /// query is not an MDX QueryDefinition.
        /// </summary>
        private List<AlternativeAxis> ColumnAxes { get; set; }
        /// <summary>
        /// Read on load to preselect an axis and written on OK with the axis the user chose, so a
        /// caller can set it before showing the dialog and read it back afterwards.
        /// </summary>
        public string? SelectedAlternativeAxisId { get; set; }
        /// <summary>
        /// True only after load found at least one column axis; it switches the hierarchy list
        /// between the axis result's column hierarchies and the query's measures and x-axis
        /// dimensions.
        /// </summary>
        private Boolean AlternativeAxesCase
            {
            get
                {
                return ColumnAxes != null && ColumnAxes.Count > 0;
                }
            }

        /// <summary>
        /// Returns the report's query only when it is flagged MDX and is a QueryDefinition; any
        /// other query, or a missing report definition, gives null, and then load skips the axis
        /// and hierarchy setup.
        /// </summary>
        private QueryDefinition? Query
            {
            get
                {
                if (Presenter.ReportDefinitionReference != null &&
                    Presenter.ReportDefinitionReference.Query != null &&
                    Presenter.ReportDefinitionReference.Query.IsMDXQuery &&
                    Presenter.ReportDefinitionReference.Query is QueryDefinition)
                    {
                    return Presenter.ReportDefinitionReference.Query as QueryDefinition;
                    }
                return null;
                }
            }
        public AutoGenerateColumns()
            {
            InitializeComponent();
            // Setup waits for Loaded because it reads Presenter, which can only be assigned after
            // the constructor has run.
            this.Loaded += AutoGenerateColumns_Loaded;
            }

        private void AutoGenerateColumns_Loaded(object sender, RoutedEventArgs e)
            {
            cboIdentificationMode.Items.Add(SectionIdentificationMode.Column);
            cboIdentificationMode.Items.Add(SectionIdentificationMode.QueryMember);


            // Hierarchy mode is offered only for MDX queries, which is also the only case in which
            // PopulateHierarchyComboBox fills the hierarchy list.
            if (Presenter.ReportDefinitionReference.Query != null &&
            Presenter.ReportDefinitionReference.Query.IsMDXQuery)
                {
                cboIdentificationMode.Items.Add(SectionIdentificationMode.Hierarchy);
                }

            // This list is replaced by PopulateHierarchyComboBox whenever the query is MDX; for
            // other queries it stays, but the box is never enabled because Hierarchy mode is then
            // not in the mode list.
            cboHierarchy.ItemsSource = Utilities.EnumToList<ReportGridLengthType>();

            cboIdentificationMode.SelectedItem = SectionIdentificationMode.QueryMember;
            cboHierarchy.IsEnabled = false;
            // The handler is attached only after the initial QueryMember selection, so that
            // selection does not run it; the box is disabled directly above instead.
            cboIdentificationMode.SelectionChanged += new SelectionChangedEventHandler(cboIdentificationMode_SelectionChanged);
            if (Query != null)
                {
                ColumnAxes = Query.AlternativeAxes.Where(x => x.ValidFor == ValidAxisType.Columns).ToList();
                if (AlternativeAxesCase)
                    {
                    cboAxes.Visibility = Visibility.Visible;
                    tbAxes.Visibility = Visibility.Visible;
                    cboAxes.ItemsSource = ColumnAxes;
                    SetInitialAxis();
                    }
                // Runs after the axis is selected, so in the alternative-axis case the hierarchy
                // list is built for that axis.
                PopulateHierarchyComboBox();
                }
            // New definitions default to a star width of 1 unless the user edits the width
            // controls; SetWidths copies those values onto each generated column.
            ucWidths.DataContext = new TableColumnDefinition { SizeDefinition = new LayoutSize { Type = ReportGridLengthType.Star, Size = 1 } };
            
            }

        /// <summary>
        /// Falls back to the first axis when no ID was preset or none matches it; an ID shared by
        /// two axes makes SingleOrDefault throw.
        /// </summary>
        private void SetInitialAxis()
            {
            if (string.IsNullOrWhiteSpace(SelectedAlternativeAxisId))
                {
                this.cboAxes.SelectedIndex = 0;
                return;
                }

            var selAxis = ColumnAxes.SingleOrDefault(x => x.ID.Equals(SelectedAlternativeAxisId));
            if (selAxis != null)
                {
                this.cboAxes.SelectedItem = selAxis;
                }
            else
                {
                this.cboAxes.SelectedIndex = 0;
                }

            }

        /// <summary>
        /// Builds a duplicate-free list of hierarchy names for Hierarchy mode. With alternative
        /// axes it uses the unique names of the chosen axis result's column hierarchies; otherwise
        /// it uses "[Measures]" when the query has measures, followed by each x-axis element's
        /// dimension. The first entry is selected only if the box is enabled, so otherwise
        /// selection waits until the user switches to Hierarchy mode.
        /// </summary>
        private void PopulateHierarchyComboBox()
            {
            List<string> hierarchies = new List<string>();
            if (AlternativeAxesCase)
                {
                var qResult = ColumnDefinitions.GetQueryResult(AlternativeColumnAxisId);
                foreach (QueryHierarchy ch in qResult.ColumnHierarchies)
                    {
                    AddHierarchy(hierarchies, ch.UniqueName);
                    }
                }
            else
                {
                if (Query.Measures.Count > 0)
                    {
                    hierarchies.Add("[Measures]");
                    }
                foreach (var xaxisDimension in Query.XAxis.Elements)
                    {
                    AddHierarchy(hierarchies, xaxisDimension.Dimension);
                    }
                }
            cboHierarchy.ItemsSource = hierarchies;
            if (cboHierarchy.HasItems && cboHierarchy.IsEnabled)
                {
                this.cboHierarchy.SelectedIndex = 0;
                }
            }
        /// <summary>
        /// Keeps names in first-seen order and compares them case-sensitively, so "[Date]" and
        /// "[date]" would both be kept.
        /// </summary>
        private static void AddHierarchy(List<string> hierarchies, string name)
            {
            if (hierarchies.Contains(name) == false)
                {
                hierarchies.Add(name);
                }
            }
        /// <summary>
        /// Only Hierarchy mode uses cboHierarchy; other modes disable it and clear its selection,
        /// which SetMatchSection reads only in Hierarchy mode.
        /// </summary>
        private void cboIdentificationMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
            {
            object xIdMode = cboIdentificationMode.SelectedItem;
            if (xIdMode == null)
                {
                return;
                }
            if ((SectionIdentificationMode)xIdMode == SectionIdentificationMode.Hierarchy)
                {
                this.cboHierarchy.IsEnabled = true;
                this.cboHierarchy.SelectedIndex = 0;
                }
            else
                {
                this.cboHierarchy.IsEnabled = false;
                this.cboHierarchy.SelectedIndex = -1;
                }
            }
        /// <summary>
        /// Target whose TableColumnDefinitions receive the generated columns and whose report
        /// definition supplies the query.
        /// </summary>
        public Engine.ReportDefinition.Presenters.TablePresenter Presenter { get; set; }

        /// <summary>
        /// For each result column, this skips the column, copies a global definition or builds a
        /// new one. It then sets the match section and adds the definition unless the presenter
        /// already holds one with the same identification mode and query. Returns without changes
        /// when Presenter or the result is null.
        /// </summary>
        private void CreateColumns(QueryResult qResult)
            {
            log.LogDebug("Entering CreateColumns");
            if (Presenter == null)
                {
                return;
                }
            if (qResult == null)
                {
                return;
                }
            foreach (QueryColumn column in qResult.Columns)
                {
                log.LogDebug("CreateColumns checking QueryColumn " + column.Caption + " ");
                TableColumnDefinition tcd = null;
                var cm = Engine.Query.Definition.QueryDefinition.GetCalculatedMemberFromQueryColumn(column, Presenter.ReportDefinitionReference.Query as QueryDefinition);
                if (cm != null)
                    {
                    log.LogDebug("CreateColumns found CalculatedMember " + cm.Name + " for QueryColumn");
                    }
                // A calculated member with a set ColumnType looks up a global
                // TableColumnDefinition for that type. When one exists, the column is skipped if
                // cbGlobals is unchecked and copied if it is checked; an indeterminate checkbox
                // matches neither branch, so a new definition is built.
                if (cm != null && cm.ColumnType != "None" && cm.ColumnType != "Undefined" && (System.Windows.Application.Current as App).MainShell.SettingsEngine != null)
                    {
                    TableColumnDefinition? se = null;
                    se = (System.Windows.Application.Current as App).MainShell.SettingsEngine.Get<TableColumnDefinition>(se, null, Engine.General.ObjectType.ReportColumn, cm.ColumnType.ToString(), "TableColumnDefinition");
                    if (se != null && cbGlobals.IsChecked == false)
                        {
                        log.LogDebug("SettingsEngine found a TableColumnDefinition for CalculatedMember " + cm.Name + ", skipping auto generation!" + Environment.NewLine);
                        continue;
                        }
                    else if (se != null && cbGlobals.IsChecked == true)
                        {
                        log.LogDebug("SettingsEngine found a TableColumnDefinition for CalculatedMember " + cm.Name + ", copying from global settings because user checked that option!" + Environment.NewLine);
                        // A copied definition keeps its global widths, because SetWidths runs only
                        // for newly built definitions.
                        tcd = se.Copy() as Engine.ReportDefinition.Presenters.TableColumnDefinition;
                        }

                    }
                if (tcd == null)
                    {
                    log.LogDebug("CreateColumns start creating TableColumnDefinition");
                    tcd = new TableColumnDefinition();
                    tcd.Caption = "/";
                    tcd.MatchSection = new ResultSection();
                    this.SetWidths(tcd);
                    }
                // The match section is filled in for copied and new definitions alike, so a copy
                // takes the dialog's selected mode.
                SetMatchSection(qResult, column, tcd);
                // In QueryMember mode, two result columns with the same unique name yield one
                // definition; in Column mode each index string is distinct, so only a definition
                // already on the presenter with that index blocks the add.
                if (Presenter.TableColumnDefinitions.Any(x => x.MatchSection.SectionIdentificationMode.Equals(tcd.MatchSection.SectionIdentificationMode) 
                && (x.MatchSection.SectionIdentificationQuery.Equals(tcd.MatchSection.SectionIdentificationQuery))) == false)
                    {
                    Presenter.TableColumnDefinitions.Add(tcd);
                    log.LogDebug($"CreateColumns added TableColumnDefinition {tcd.Caption} with SectionIdentificationMode {tcd.MatchSection.SectionIdentificationMode} and SectionIdentificationQuery {tcd.MatchSection.SectionIdentificationQuery}{Environment.NewLine}");
                    }
                else
                    {
                    log.LogDebug($"CreateColumns skipped adding TableColumnDefinition {tcd.Caption} with SectionIdentificationMode {tcd.MatchSection.SectionIdentificationMode} and SectionIdentificationQuery {tcd.MatchSection.SectionIdentificationQuery}, it was already in Presenter.TableColumnDefinitions!{Environment.NewLine}");
                    }
                }
            }
        /// <summary>
        /// Row mode leaves the query unset. Column mode stores the column's zero-based position as
        /// text, so the third column gives "2". QueryMember mode stores the column's unique name.
        /// Hierarchy mode takes the first member whose hierarchy equals the selected one, ignoring
        /// case, and stores that member's unique name and the hierarchy; if no member matches, both
        /// stay as they were.
        /// </summary>
        private void SetMatchSection(QueryResult qResult, QueryColumn column, TableColumnDefinition tcd)
            {
            if (this.cboIdentificationMode.SelectedItem != null)
                {
                tcd.MatchSection.SectionIdentificationMode = (Engine.ReportDefinition.ResultSections.SectionIdentificationMode)this.cboIdentificationMode.SelectedItem;
                switch (tcd.MatchSection.SectionIdentificationMode)
                    {
                    case Engine.ReportDefinition.ResultSections.SectionIdentificationMode.Row:
                        break;
                    case Engine.ReportDefinition.ResultSections.SectionIdentificationMode.Column:
                        tcd.MatchSection.SectionIdentificationQuery = qResult.Columns.IndexOf(column).ToString();
                        break;
                    case Engine.ReportDefinition.ResultSections.SectionIdentificationMode.QueryMember:
                        tcd.MatchSection.SectionIdentificationQuery = column.UniqueName;
                        break;
                    case Engine.ReportDefinition.ResultSections.SectionIdentificationMode.Hierarchy:
                        // cboHierarchy must have a selection here, since its SelectedValue is read
                        // for each member; the query is evaluated once by FirstOrDefault and again
                        // by First.
                        var memb = from p in column.Members
                                   where p.Hierarchy.ToLower() == this.cboHierarchy.SelectedValue.ToString().ToLower()
                                   select p;
                        if (memb.FirstOrDefault() != null)
                            {
                            string strMemberUniqueName = memb.First().UniqueName; ;
                            tcd.MatchSection.SectionIdentificationQuery = strMemberUniqueName;
                            tcd.MatchSection.Hierarchy = this.cboHierarchy.SelectedValue.ToString();
                            }
                        break;
                    }
                }
            }
        /// <summary>
        /// Copies the width controls onto a new definition. A blank or unparseable numeric field
        /// leaves the existing value untouched, and parsing follows the current culture's number
        /// format. The app size is replaced by a fresh LayoutSize only when the override box is
        /// checked. Print and Excel widths are stored as raw text.
        /// </summary>
        private void SetWidths(TableColumnDefinition tcd)
            {
            if (ucWidths.cboSizeType.SelectedItem != null)
                {
                tcd.SizeDefinition.Type = (ReportGridLengthType)ucWidths.cboSizeType.SelectedItem;
                }
            double strSize;
            if (!String.IsNullOrEmpty(ucWidths.tbWidth.Text))
                {
                strSize = 0;
                if (double.TryParse(ucWidths.tbWidth.Text, out strSize))
                    {
                    tcd.SizeDefinition.Size = strSize;
                    }
                }
            if (ucWidths.cbOverrideAppWidth.IsChecked.HasValue && ucWidths.cbOverrideAppWidth.IsChecked.Value)
                {
                tcd.SizeDefinitionApp = new LayoutSize();
                if (ucWidths.cboAppSizeType.SelectedItem != null)
                    {
                    tcd.SizeDefinitionApp.Type = (ReportGridLengthType)ucWidths.cboAppSizeType.SelectedItem;
                    }
                if (!String.IsNullOrEmpty(ucWidths.tbAppWidth.Text))
                    {
                    strSize = 0;
                    if (double.TryParse(ucWidths.tbAppWidth.Text, out strSize))
                        {
                        tcd.SizeDefinitionApp.Size = strSize;
                        }
                    }
                }
            double strMin;
            if (!String.IsNullOrEmpty(ucWidths.tbMinWidth.Text))
                {
                if (double.TryParse(ucWidths.tbMinWidth.Text, out strMin))
                    {
                    tcd.MinWidth = strMin;
                    }
                }
            double strMax;
            if (!String.IsNullOrEmpty(ucWidths.tbMaxWidth.Text))
                {
                if (double.TryParse(ucWidths.tbMaxWidth.Text, out strMax))
                    {
                    tcd.MaxWidth = strMax;
                    }
                }
            double strMinApp;
            if (!String.IsNullOrEmpty(ucWidths.tbMinWidthForApp.Text))
                {
                if (double.TryParse(ucWidths.tbMinWidthForApp.Text, out strMinApp))
                    {
                    tcd.MinWidthForApp = strMinApp;
                    }
                }
            double strMaxApp;
            if (!String.IsNullOrEmpty(ucWidths.tbMaxWidthForApp.Text))
                {
                if (double.TryParse(ucWidths.tbMaxWidthForApp.Text, out strMaxApp))
                    {
                    tcd.MaxWidthForApp = strMaxApp;
                    }
                }
            if (!String.IsNullOrEmpty(ucWidths.tbPrintWidth.Text))
                {
                tcd.PrintWidth = ucWidths.tbPrintWidth.Text;
                }
            if (!String.IsNullOrEmpty(ucWidths.tbExcelWidth.Text))
                {
                tcd.ExcelWidth = ucWidths.tbExcelWidth.Text;
                }
            }
        /// <summary>
        /// Re-reads the column axes from the query and asks ColumnDefinitions for the result of the
        /// chosen axis, or of string.Empty when the query has no column axes or is not MDX.
        /// </summary>
        private void CreateColumns()
            {
            List<AlternativeAxis> columnAxes = null;
            if (Presenter.ReportDefinitionReference.Query != null && Presenter.ReportDefinitionReference.Query.IsMDXQuery)
                {
                columnAxes = (Presenter.ReportDefinitionReference.Query as QueryDefinition).AlternativeAxes.Where(x => x.ValidFor == ValidAxisType.Columns).ToList();
                }

            if (columnAxes != null && columnAxes.Count > 0)
                {
                CreateColumns(ColumnDefinitions.GetQueryResult(AlternativeColumnAxisId));
                }
            else
                {
                CreateColumns(ColumnDefinitions.GetQueryResult(string.Empty));
                }

            }
        /// <summary>
        /// Columns are generated before the result is set. The axis ID is stored only when cboAxes
        /// holds an AlternativeAxis, so without axes SelectedAlternativeAxisId keeps its earlier
        /// value.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
            {
            CreateColumns();
            DialogResult = true;
            if (cboAxes.SelectedValue is AlternativeAxis)
                {
                SelectedAlternativeAxisId = (cboAxes.SelectedValue as AlternativeAxis).ID;
                }

            Close();
            }
        /// <summary>
        /// Cancelling leaves Presenter unchanged, because columns are generated only on OK.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
            {
            DialogResult = false;
            Close();
            }

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
            {

            }

        /// <summary>
        /// Records the chosen axis and rebuilds the hierarchy list for it; a selection that is not
        /// an AlternativeAxis is ignored.
        /// </summary>
        private void cboAxes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox && (sender as ComboBox).SelectedValue is Engine.Query.Definition.AlternativeAxis)
            {
                AlternativeColumnAxisId = ((sender as ComboBox).SelectedValue as Engine.Query.Definition.AlternativeAxis).ID;
                PopulateHierarchyComboBox();
            }
        }
        }
    }
