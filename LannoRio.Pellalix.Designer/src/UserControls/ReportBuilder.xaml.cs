/*
 * Edits a presenter container through the PresenterContainerBuilderViewModel that is its
 * DataContext, rebuilding a layout preview and a result view whenever that model reports changes.
 * A DataContext change moves the event subscriptions from the old model to the new one, then
 * redraws the preview and the result. Selecting a node in the structure tree builds a fresh editor
 * for that node, mostly in code, and places it in ccProperties. Edits made in those editors change
 * the model, and its change notifications lead back to BuildPreview or ShowResult. Layers are
 * subscribed to while the preview is drawn, so that toggling a layer's preview visibility or
 * changing its regions redraws the preview.
 */
using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Designer.Modules.ReportBuilder;
using LannoRio.Pellalix.Designer.Modules.ReportBuilder.General;
using LannoRio.Pellalix.Designer.Modules.TileTemplateBuilder;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.ReportDefinition.Common;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.Result;
using Pellalix.Common;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// The editor of a presenter container, a report or a tile template, whose DataContext is its
    /// PresenterContainerBuilderViewModel: the structure tree (properties, query, columns, rows,
    /// layers of regions), the property editor of the selected node, a preview of the layout grid
    /// and the result of the query.
    /// </summary>
    public partial class ReportBuilder : UserControl
    {
        /// <summary>
        /// The model whose PropertyChanged events, and whose container's events, this control
        /// handles. It is kept so those handlers can be detached when the DataContext changes.
        /// </summary>
        private PresenterContainerBuilderViewModel _viewModel;

        public ReportBuilder()
        {
            InitializeComponent();
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Detaching from the previous model first keeps a replaced model from still driving
            // this control's preview and result.
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= ViewModel_PropertyChanged;
                _viewModel.PresenterContainer.PropertyChanged -= PresenterContainer_PropertyChanged;
            }
            _viewModel = DataContext as PresenterContainerBuilderViewModel;
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged += ViewModel_PropertyChanged;
                _viewModel.PresenterContainer.PropertyChanged += PresenterContainer_PropertyChanged;
                // Elements that are system elements and read-only can still be browsed, but their
                // property editor is disabled.
                ccProperties.IsEnabled = !_viewModel.IsSystemElementAndReadOnly;
            }
            // These run even when the new DataContext is not a builder model, so the preview and
            // the result are cleared instead of left stale.
            BuildPreview();
            ShowResult();
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property names are compared as strings, so a rename of either property on the model
            // would silently stop these refreshes.
            if (e.PropertyName == "PresenterContainer")
            {
                BuildPreview();
            }
            else if (e.PropertyName == "QueryResult")
            {
                ShowResult();
            }
        }

        /// <summary>
        /// Moved or resized regions, rows and columns change the preview.
        /// </summary>
        private void PresenterContainer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Regions" || e.PropertyName == "Rows" || e.PropertyName == "Columns")
            {
                BuildPreview();
            }
        }

        /// <summary>
        /// Shows the editor of the selected node; a selected row or column is also highlighted in
        /// the preview.
        /// </summary>
        private void tvReport_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The old node is cleared before the new one is set. SetSelected ignores anything that
            // is not a RowDef or ColDef, so other node types pass through harmlessly.
            SetSelected(e.OldValue, false);
            SetSelected(e.NewValue, true);
            // A new editor is built on every selection change; a null result leaves the property
            // area empty.
            ccProperties.Content = CreateEditor(e.NewValue);
        }

        private static void SetSelected(object item, bool selected)
        {
            if (item is RowDef)
            {
                (item as RowDef).IsSelected = selected;
            }
            if (item is ColDef)
            {
                (item as ColDef).IsSelected = selected;
            }
        }

        private FrameworkElement CreateEditor(object item)
        {
            // Without a model there is nothing to bind the editors to. A null item is what the
            // tree reports when its selection is cleared.
            if (_viewModel == null || item == null)
            {
                return null;
            }
            // Rows and columns share one editor, because both are given as a layout size.
            if (item is RowDef || item is ColDef)
            {
                return new ColDefProperties { DataContext = item };
            }
            if (item is Layer)
            {
                Layer layer = item as Layer;
                StackPanel panel = new StackPanel();
                panel.Children.Add(new LayerProperties { DataContext = layer });
                panel.Children.Add(new MoveElementControl { Layer = layer, ViewModel = _viewModel });
                // The chosen presenter type is passed as a Type to AddRegion. Nothing happens when
                // no type is selected, because the click handler checks the selection first.
                ComboBox cboPresenterTypes = new ComboBox { ItemsSource = PresenterContainerBuilderViewModel.PresenterTypes, DisplayMemberPath = "Name", MinWidth = 150, Margin = new Thickness(3) };
                Button btnAddRegion = new Button { Content = "New region", Margin = new Thickness(3) };
                btnAddRegion.Click += (sender, e) =>
                {
                    if (cboPresenterTypes.SelectedItem is Type)
                    {
                        _viewModel.AddRegion(layer, cboPresenterTypes.SelectedItem as Type);
                    }
                };
                panel.Children.Add(CreateRow(new TextBlock { Text = "Presenter:", Margin = new Thickness(3), VerticalAlignment = VerticalAlignment.Center }, cboPresenterTypes, btnAddRegion));
                return panel;
            }
            if (item is ReportRegion)
            {
                ReportRegion region = item as ReportRegion;
                TabControl tabs = new TabControl();
                tabs.Items.Add(new TabItem { Header = "Region", Content = CreateRegionEditor(region) });
                if (region.Presenter == null || region.Presenter.ReportDefinitionReference == null)
                {
                    // The presenter editors read the report the presenter takes its data from; a
                    // tile template has one only once the report it is previewed with is chosen.
                    return tabs;
                }
                // The presenter object itself is the content, so WPF renders it through the data
                // template found for its type.
                tabs.Items.Add(new TabItem { Header = "Presenter", Content = new ContentControl { Content = region.Presenter } });
                tabs.Items.Add(new TabItem { Header = "Base", Content = new PresenterBaseProperties { DataContext = region.Presenter } });
                tabs.Items.Add(new TabItem { Header = "Visibility", Content = new PresenterVisibilityRulesProperties { DataContext = region } });
                tabs.Items.Add(new TabItem { Header = "Click actions", Content = CreateClickActionsEditor(region.Presenter) });
                return tabs;
            }

            // Any other node is expected to be a structure element; its Type picks the editor.
            ReportStructureElement element = item as ReportStructureElement;
            if (element == null)
            {
                return null;
            }
            // Null for a tile template, so the report-only sections below show no editor there.
            Report report = _viewModel.PresenterContainer as Report;
            switch (element.Type)
            {
                case ReportStructureElement.ReportStructureType.PROPERTIES:
                    return new GeneralProperties { DataContext = _viewModel.PresenterContainer };
                case ReportStructureElement.ReportStructureType.QUERY:
                    return CreateQueryEditor();
                case ReportStructureElement.ReportStructureType.REGIONS:
                    Button btnAddLayer = new Button { Content = "New layer", Margin = new Thickness(3), HorizontalAlignment = HorizontalAlignment.Left };
                    btnAddLayer.Click += (sender, e) => _viewModel.AddLayer();
                    return btnAddLayer;
                case ReportStructureElement.ReportStructureType.COLUMNS:
                case ReportStructureElement.ReportStructureType.ROWS:
                    return CreateNumberOfItemsEditor(element);
                case ReportStructureElement.ReportStructureType.PRINTPROPERTIES:
                    // This also returns null for a tile template, the same as the next two cases.
                    return report == null ? null : new PrintProperties { DataContext = report.PrintProperties };
                case ReportStructureElement.ReportStructureType.AUTOREFRESH:
                    return report == null ? null : new ReportAutoRefreshProperties { DataContext = report };
                case ReportStructureElement.ReportStructureType.DATEPICKER:
                    return report == null ? null : new DatePickerProperties { DataContext = report.DatePickerProperties };
                default:
                    return null;
            }
        }

        /// <summary>
        /// The report's query; a query dragged from the solution browser and dropped here becomes
        /// the report's query.
        /// </summary>
        private FrameworkElement CreateQueryEditor()
        {
            // Drops are accepted only for a report builder, because the drop handler casts to
            // ReportBuilderViewModel. The transparent background makes the panel's empty area
            // hit-testable, so a drop can land anywhere on it, not only on its children.
            StackPanel panel = new StackPanel { AllowDrop = _viewModel is ReportBuilderViewModel, Background = System.Windows.Media.Brushes.Transparent };
            // Disabled because the query is only shown here; it is changed by dropping another
            // one.
            GeneralProperties properties = new GeneralProperties { DataContext = _viewModel.Query, IsEnabled = false };
            panel.Children.Add(properties);
            if (panel.AllowDrop)
            {
                panel.Children.Add(new TextBlock { Text = "Drop a query from the solution browser here to use it.", Margin = new Thickness(3) });
                panel.Drop += (sender, e) =>
                {
                    // The dragged object arrives under the "DraggedData" format, wrapped in a
                    // DragRequest. Anything that is not a query definition yields null and is
                    // ignored.
                    CommonQueryDefinition query = (e.Data.GetData("DraggedData") as DragRequest)?.Item as CommonQueryDefinition;
                    if (query != null && Shell.AllowDropElements(query, _viewModel.PellalixBaseElement))
                    {
                        (_viewModel as ReportBuilderViewModel).SetQuery(query.ID);
                        // The properties view was bound to the query that was current when it was
                        // created, so it is rebound to show the new one.
                        properties.DataContext = _viewModel.Query;
                    }
                };
            }
            return panel;
        }

        /// <summary>
        /// The click actions of a presenter: a new one is made in NewClickActionWindow, the
        /// selected one is edited in ClickActionWindow or removed.
        /// </summary>
        private FrameworkElement CreateClickActionsEditor(BasePresenter presenter)
        {
            ListBox lbClickActions = new ListBox { DisplayMemberPath = "Caption", ItemsSource = presenter.ClickActions, Margin = new Thickness(3), MinHeight = 100 };
            Button btnAdd = new Button { Content = "New", Margin = new Thickness(3) };
            Button btnEdit = new Button { Content = "Edit", Margin = new Thickness(3) };
            Button btnRemove = new Button { Content = "Remove", Margin = new Thickness(3) };
            btnAdd.Click += (sender, e) =>
            {
                // The window gets the report, the query and the current result, which may be null
                // if the query has not run.
                NewClickActionWindow window = new NewClickActionWindow(_viewModel.DataReport, _viewModel.Query, _viewModel.QueryResult) { Owner = Window.GetWindow(this) };
                window.ShowDialog();
                // DialogResult is a nullable bool, so a window closed without a choice (null)
                // counts as cancelled.
                if (window.DialogResult == true && window.ClickAction != null)
                {
                    presenter.ClickActions.Add(window.ClickAction);
                }
            };
            btnEdit.Click += (sender, e) =>
            {
                // With nothing selected, Edit and Remove do nothing.
                if (lbClickActions.SelectedItem is ReportClickAction)
                {
                    new ClickActionWindow(lbClickActions.SelectedItem as ReportClickAction, _viewModel) { Owner = Window.GetWindow(this) }.ShowDialog();
                }
            };
            btnRemove.Click += (sender, e) =>
            {
                if (lbClickActions.SelectedItem is ReportClickAction)
                {
                    presenter.ClickActions.Remove(lbClickActions.SelectedItem as ReportClickAction);
                }
            };

            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal };
            buttons.Children.Add(btnAdd);
            buttons.Children.Add(btnEdit);
            buttons.Children.Add(btnRemove);
            // The buttons are docked at the top, and the list, added last, fills the remaining
            // space.
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Top);
            panel.Children.Add(buttons);
            panel.Children.Add(lbClickActions);
            return panel;
        }

        /// <summary>
        /// The number of columns or rows, one more appended or the last one dropped at a time.
        /// </summary>
        private static FrameworkElement CreateNumberOfItemsEditor(ReportStructureElement element)
        {
            TextBlock txtCount = new TextBlock { MinWidth = 30, Margin = new Thickness(3), VerticalAlignment = VerticalAlignment.Center };
            txtCount.SetBinding(TextBlock.TextProperty, new Binding("NoOfItems") { Source = element, Mode = BindingMode.OneWay });
            Button btnAdd = new Button { Content = "Add", Margin = new Thickness(3) };
            // NoOfItems is changed through the element. The count text is bound one way from it,
            // so it follows when the element reports the change.
            btnAdd.Click += (sender, e) => element.NoOfItems = element.NoOfItems + 1;
            Button btnRemove = new Button { Content = "Remove last", Margin = new Thickness(3) };
            btnRemove.Click += (sender, e) =>
            {
                // The count never goes below zero; clicking Remove last at 0 does nothing.
                if (element.NoOfItems > 0)
                {
                    element.NoOfItems = element.NoOfItems - 1;
                }
            };
            // The caption is lowercased into the label; for example, a caption of "Rows" gives
            // "Number of rows:".
            return CreateRow(new TextBlock { Text = "Number of " + element.Caption.ToLower() + ":", Margin = new Thickness(3), VerticalAlignment = VerticalAlignment.Center }, txtCount, btnAdd, btnRemove);
        }

        /// <summary>
        /// The caption of a region and the cells it covers; the region can be removed here.
        /// </summary>
        private FrameworkElement CreateRegionEditor(ReportRegion region)
        {
            StackPanel panel = new StackPanel();
            panel.Children.Add(CreateField("Caption:", region, "Caption"));
            panel.Children.Add(CreateField("Row:", region, "Row"));
            panel.Children.Add(CreateField("Column:", region, "Column"));
            panel.Children.Add(CreateField("Row span:", region, "RowSpan"));
            panel.Children.Add(CreateField("Column span:", region, "ColumnSpan"));
            Button btnRemove = new Button { Content = "Remove region", Margin = new Thickness(3), HorizontalAlignment = HorizontalAlignment.Left };
            // The region is removed through the model, which then updates the tree and the
            // preview.
            btnRemove.Click += (sender, e) => _viewModel.RemoveRegion(region);
            panel.Children.Add(btnRemove);
            return panel;
        }

        /// <summary>
        /// A label and a text box bound to the property path of source.
        /// </summary>
        private static FrameworkElement CreateField(string label, object source, string path)
        {
            TextBox textBox = new TextBox { MinWidth = 150, Margin = new Thickness(3) };
            // TextBox.Text binds two-way by default and writes back when the box loses focus, so
            // the region updates once editing leaves the field.
            textBox.SetBinding(TextBox.TextProperty, new Binding(path) { Source = source });
            return CreateRow(new TextBlock { Text = label, MinWidth = 120, Margin = new Thickness(3), VerticalAlignment = VerticalAlignment.Center }, textBox);
        }

        private static FrameworkElement CreateRow(params UIElement[] elements)
        {
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            foreach (UIElement element in elements)
            {
                panel.Children.Add(element);
            }
            return panel;
        }

        /// <summary>
        /// Lays the container's columns and rows out as a grid with their sizes, each cell a
        /// ReportPreviewElement, and puts the regions of the visible layers over the cells.
        /// </summary>
        private void BuildPreview()
        {
            // Everything is rebuilt from scratch on each call, so the preview never holds cells or
            // regions left from an earlier layout.
            grdPreview.Children.Clear();
            grdPreview.ColumnDefinitions.Clear();
            grdPreview.RowDefinitions.Clear();
            if (_viewModel == null || _viewModel.PresenterContainer == null)
            {
                return;
            }

            PresenterContainer container = _viewModel.PresenterContainer;
            foreach (ColDef column in container.Columns)
            {
                // Each column's size becomes a grid width; for example, sizes of 2 and 0
                // share-type become 2* and 1*, giving the first column two thirds of the width.
                grdPreview.ColumnDefinitions.Add(new ColumnDefinition { Width = ToGridLength(column.Size) });
            }
            foreach (RowDef row in container.Rows)
            {
                grdPreview.RowDefinitions.Add(new RowDefinition { Height = ToGridLength(row.Size) });
            }
            // One placeholder cell is added for every row and column pair; for example, 3 rows and
            // 4 columns give 12 cells.
            for (int r = 0; r < container.Rows.Count; r++)
            {
                for (int c = 0; c < container.Columns.Count; c++)
                {
                    ReportPreviewElement cell = new ReportPreviewElement { Row = container.Rows[r], Column = container.Columns[c] };
                    Grid.SetRow(cell, r);
                    Grid.SetColumn(cell, c);
                    grdPreview.Children.Add(cell);
                }
            }

            ReportStructureElement regions = _viewModel.StructureElements.FirstOrDefault(x => x.Type == ReportStructureElement.ReportStructureType.REGIONS);
            // With no rows or columns, the clamping below would produce a negative index (Math.Min
            // of a value and -1), so regions are not drawn at all.
            if (regions == null || container.Rows.Count == 0 || container.Columns.Count == 0)
            {
                return;
            }
            foreach (Layer layer in regions.Items.OfType<Layer>())
            {
                // Removing the handler before adding it keeps repeated rebuilds from stacking
                // duplicate handlers on the same layer.
                layer.PropertyChanged -= Layer_PropertyChanged;
                layer.PropertyChanged += Layer_PropertyChanged;
                // The layer is subscribed even while it is hidden, so making it visible again
                // triggers a rebuild.
                if (!layer.IsVisibleInPreview)
                {
                    continue;
                }
                // Borders are added after the cells, so they are drawn over them; layers added
                // later are drawn over earlier ones.
                foreach (ReportRegion region in layer.Items)
                {
                    Border border = new Border { BorderBrush = System.Windows.Media.Brushes.Gray, BorderThickness = new Thickness(1), Margin = new Thickness(2) };
                    border.Child = new TextBlock { Text = region.Caption, Margin = new Thickness(3) };
                    // Out-of-range positions are clamped to the grid; for example, with 3 rows a
                    // Row of 5 becomes 2, and a Row of -1 becomes 0.
                    int row = Math.Min(Math.Max(region.Row, 0), container.Rows.Count - 1);
                    int column = Math.Min(Math.Max(region.Column, 0), container.Columns.Count - 1);
                    Grid.SetRow(border, row);
                    Grid.SetColumn(border, column);
                    // Spans below 1 are raised to 1, so every region covers at least one cell.
                    Grid.SetRowSpan(border, Math.Max(region.RowSpan, 1));
                    Grid.SetColumnSpan(border, Math.Max(region.ColumnSpan, 1));
                    grdPreview.Children.Add(border);
                }
            }
        }

        private void Layer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only visibility and region changes affect the preview; other layer properties are
            // ignored.
            if (e.PropertyName == "IsVisibleInPreview" || e.PropertyName == "Items")
            {
                BuildPreview();
            }
        }

        /// <summary>
        /// Pixel sizes are absolute and Auto sizes to the content; every other size is a share of
        /// the space, one share when no size is given.
        /// </summary>
        private static GridLength ToGridLength(LayoutSize size)
        {
            // A missing size gets the same single share as a share size of zero or less.
            if (size == null)
            {
                return new GridLength(1, GridUnitType.Star);
            }
            switch (size.Type)
            {
                case ReportGridLengthType.Pixel:
                    // For a pixel size, Size is used as device-independent pixels.
                    return new GridLength(size.Size);
                case ReportGridLengthType.Auto:
                    return GridLength.Auto;
                default:
                    // A non-positive share is raised to 1; for example, a Size of 0 gives 1*, the
                    // same as an unset size.
                    return new GridLength(size.Size > 0 ? size.Size : 1, GridUnitType.Star);
            }
        }

        /// <summary>
        /// The result in the grid, with its number of rows and columns.
        /// </summary>
        private void ShowResult()
        {
            QueryResult result = _viewModel?.QueryResult;
            // Setting this, even to null, makes the result grid rebuild its columns and rows.
            queryResultsGrid.QueryResult = result;
            if (result == null)
            {
                txtResultInfo.Text = string.Empty;
                return;
            }
            // The result is shown as, for example, "120 rows, 5 columns (" followed by the
            // execution end time in its default text form and a closing bracket.
            txtResultInfo.Text = result.Rows.Count + " rows, " + result.Columns.Count + " columns (" + result.ExecutionEnded + ")";
        }

        /// <summary>
        /// Runs the report's query. A tile template runs the query of the report it is previewed
        /// with, on that report's open editor when there is one.
        /// </summary>
        private void btnExecute_Click(object sender, RoutedEventArgs e)
        {
            // Any other kind of builder model has no query to run, so clicking the button does
            // nothing.
            if (_viewModel is ReportBuilderViewModel)
            {
                (_viewModel as ReportBuilderViewModel).DoExecuteQuery(-1);
            }
            else if (_viewModel is TileTemplateBuilderViewModel)
            {
                (_viewModel as TileTemplateBuilderViewModel).DoExecuteQuery();
            }
        }
    }
}
