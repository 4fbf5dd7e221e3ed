/*
 * Code-behind for a WPF control that edits a grid of InputOption rows, with the input type and
 * datatype combos filled from engine enums. Rows are reordered by drag and drop: a left-button
 * press on a row records it as the dragged item, mouse moves open a popup that follows the pointer
 * and select the row under it, and the release moves the dragged item to the selected row's index
 * in the grid's list. Editing and dragging exclude each other through IsEditing and IsDragging:
 * starting an edit ends a drag, and presses or releases during an edit are ignored. A query result
 * fills the initial value column combo with the result's columns behind a blank entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Query.State;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.Result;
using Pellalix.Common.Utilities;
using InputType = LannoRio.Pellalix.Engine.ReportDefinition.Presenters.InputType;

namespace LannoRio.Pellalix.Designer.UserControls
{
    public partial class InputSpecifications : UserControl
    {
        /// <summary>
        /// Registered with a default of true and no change callback, the same as UseMultipleLines
        /// below.
        /// </summary>
        public static readonly DependencyProperty UseInitialValueColumnProperty = DependencyProperty.Register(nameof(UseInitialValueColumn), typeof(bool), typeof(InputSpecifications), new PropertyMetadata(true));
        public bool UseInitialValueColumn
        {
            get => (bool)GetValue(UseInitialValueColumnProperty);
            set => SetValue(UseInitialValueColumnProperty, value);
        }

        public static readonly DependencyProperty UseMultipleLinesProperty = DependencyProperty.Register(nameof(UseMultipleLines), typeof(bool), typeof(InputSpecifications), new PropertyMetadata(true));
        public bool UseMultipleLines
        {
            get => (bool)GetValue(UseMultipleLinesProperty);
            set => SetValue(UseMultipleLinesProperty, value);
        }

        // Using a DependencyProperty as the backing store for TableColumnDefinition.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty OriginalTableColumnDefinitionProperty = DependencyProperty.Register(
            "OriginalTableColumnDefinition", typeof(TableColumnDefinition), typeof(InputSpecifications), new PropertyMetadata(null));

        /// <summary>
        /// The registration above uses a string literal rather than nameof, so if this property is
        /// renamed that string must be changed by hand to match.
        /// </summary>
        public TableColumnDefinition OriginalTableColumnDefinition
        {
            get => (TableColumnDefinition)GetValue(OriginalTableColumnDefinitionProperty);
            set => SetValue(OriginalTableColumnDefinitionProperty, value);
        }

        /// <summary>
        /// Set true when a cell edit begins and false when a cell edit ends; the mouse handlers
        /// check it so that a drag neither starts nor completes during an edit.
        /// </summary>
        public static readonly DependencyProperty IsEditingProperty = DependencyProperty.Register(nameof(IsEditing), typeof(bool), typeof(InputSpecifications), new PropertyMetadata(false));
        public bool IsEditing
        {
            get => (bool)GetValue(IsEditingProperty);
            set => SetValue(IsEditingProperty, value);
        }

        public static readonly DependencyProperty BulkEditingModeProperty = DependencyProperty.Register(nameof(BulkEditingMode), typeof(bool), typeof(InputSpecifications), new PropertyMetadata(false));
        public bool BulkEditingMode
        {
            get => (bool)GetValue(BulkEditingModeProperty);
            set => SetValue(BulkEditingModeProperty, value);
        }

        public InputSpecifications()
        {
            InitializeComponent();

            // populate the combos with values from the engine
            cboInputType.ItemsSource = Utilities.EnumToList<InputType>();
            cboDatatype.ItemsSource = Utilities.EnumToList<InputDatatype>();
        }

        #region Declarations
        /// <summary>
        /// Runs the report's query and returns the result, or null when the report, its query or
        /// its connection is null or the server type is neither AnalysisServices nor
        /// DatabaseEngine. Analysis Services runs the MDX built by a QueryState; the database
        /// engine runs the state's SQL, after the current provider's global variables are copied
        /// into the state when a provider is set. Both paths require the current Application to be
        /// an App with a MainShell.
        /// </summary>
        private static QueryResult GetQueryResult(Report report)
        {
            if (report?.Query != null && report.Query.Connection != null)
            {
                var queryDefinition = report.Query;
                if (queryDefinition.Connection.ServerType == global::Pellalix.Common.ServerTypes.AnalysisServices)
                {
                    var provider = new global::Pellalix.Designer.Providers.SSASProviderApi(queryDefinition.Connection, (System.Windows.Application.Current as App).MainShell.PellalixClient);
                    var theState = new QueryState(queryDefinition);
                    return provider.ExecuteMdx(theState.Mdx);
                }

                if (queryDefinition.Connection.ServerType == global::Pellalix.Common.ServerTypes.DatabaseEngine)
                {
                    var provider = new Engine.Providers.BaseSqlProvider(queryDefinition.Connection, (System.Windows.Application.Current as App).MainShell.SqlQuery);
                    QueryState queryState = new(queryDefinition);

                    Engine.Providers.Database.FrameworkDbProvider currentProvider = (System.Windows.Application.Current as App).MainShell.CurrentProvider;
                    if (currentProvider != null)
                        queryState.GlobalVariables = currentProvider.GetGlobalVariables();

                    return provider.ExecuteSql(queryState.Sql, queryDefinition.Connection);
                }
            }

            return null;
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion

        #region Logic
        /// <summary>
        /// Only a committed edit of an InputOption row is checked; when HasValues is false, setting
        /// Cancel stops the commit of that blank row, and cancelled edits or other row types pass
        /// through.
        /// </summary>
        private void DataGrid_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            var option = e.Row.Item as InputOption;
            if (e.EditAction == DataGridEditAction.Commit && option is not null)
            {
                // Clean-up blank inputs: 
                if (!option.HasValues)
                    e.Cancel = true;
            }
        }

        /// <summary>
        /// Holds the InputOption picked up by the last left-button press on a row; ResetDragDrop
        /// does not clear it, so after a drop it still refers to the last dragged row.
        /// </summary>
        public static readonly DependencyProperty DraggedItemProperty = DependencyProperty.Register(nameof(DraggedItem), typeof(InputOption), typeof(InputSpecifications), new PropertyMetadata(null));
        public InputOption DraggedItem
        {
            get => (InputOption)GetValue(DraggedItemProperty);
            set => SetValue(DraggedItemProperty, value);
        }

        /// <summary>
        /// True from a left-button press on an InputOption row until ResetDragDrop; a plain
        /// property, so it raises no change notification.
        /// </summary>
        public bool IsDragging { get; set; }

        /// <summary>
        /// Any cell edit that begins abandons a drag in progress, closing the popup and making the
        /// grid editable again.
        /// </summary>
        private void OnBeginEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            IsEditing = true;

            if (IsDragging)
                ResetDragDrop();
        }

        /// <summary>
        /// Fires per cell, whether the edit is committed or cancelled, so IsEditing is cleared when
        /// each cell edit ends.
        /// </summary>
        private void OnEndEdit(object sender, DataGridCellEditEndingEventArgs e)
        {
            IsEditing = false;
        }

        /// <summary>
        /// Clears the flag, hides the popup and undoes the read-only state that OnMouseMove sets;
        /// DraggedItem keeps its value.
        /// </summary>
        private void ResetDragDrop()
        {
            IsDragging = false;
            DragPopup.IsOpen = false;
            OptionsGrid.IsReadOnly = false;
        }

        /// <summary>
        /// Finds the DataGridRow under the pointer, measured relative to OptionsGrid, and if it
        /// holds an InputOption records it and sets IsDragging. Nothing moves yet; the popup opens
        /// only on the first move with the button held.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsEditing)
                return;

            var originalSource = Functions.TryFindFromPoint<DataGridRow>((UIElement)sender, e.GetPosition(OptionsGrid));
            if (originalSource is null || originalSource.Item is not InputOption)
                return;

            IsDragging = true;
            if (originalSource.Item is InputOption option)
                DraggedItem = option;
        }

        /// <summary>
        /// The drop target is the grid's SelectedItem, which OnMouseMove keeps set to the row under
        /// the pointer; a selection that is not an InputOption just resets the drag.
        /// </summary>
        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!IsDragging || IsEditing || OptionsGrid.SelectedItem is null)
                return;

            if (OptionsGrid.SelectedItem is not InputOption)
            {
                ResetDragDrop();
                return;
            }

            var selected = (InputOption)OptionsGrid.SelectedItem;
            // Dropping onto the row the drag started from leaves the list untouched.
            if (!ReferenceEquals(DraggedItem, selected))
            {
                // Requires ItemsSource to be an IList that allows Remove and Insert.
                var parent = OptionsGrid.ItemsSource as IList;
                // The index is taken before the removal. With A, B, C, D, dragging A onto C gives
                // idx 2; removing A leaves B, C, D and inserting at 2 gives B, C, A, D, so a
                // downward move lands just after the target. Dragging D onto B gives idx 1 and A,
                // D, B, C, so an upward move lands just before it.
                var idx = parent.IndexOf(selected);

                // remove item and place it somewhere new:
                parent.Remove(DraggedItem);
                parent.Insert(idx, DraggedItem);
            }

            ResetDragDrop();
        }

        /// <summary>
        /// Only acts while a drag is active and the left button is still held.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!IsDragging || e.LeftButton != MouseButtonState.Pressed)
                return;

            if (!DragPopup.IsOpen)
            {
                // A read-only grid keeps the drag gesture from starting a cell edit, which would
                // otherwise end the drag through OnBeginEdit.
                OptionsGrid.IsReadOnly = true;
                DragPopup.IsOpen = true;
            }

            // Adjust popup:
            var size = new Size(DragPopup.ActualWidth, DragPopup.ActualHeight);
            // The placement rectangle is moved to the pointer position relative to this control,
            // sized to the popup's current actual size.
            DragPopup.PlacementRectangle = new Rect(e.GetPosition(this), size);

            // Determine if over new drag item:
            var currentPos = e.GetPosition(OptionsGrid);
            // Selecting the row under the pointer marks the drop target that OnMouseLeftButtonUp
            // reads; over gaps or headers the previous selection stays.
            var mouseOverItem = Functions.TryFindFromPoint<DataGridRow>(OptionsGrid, currentPos);
            if (mouseOverItem != null)
                OptionsGrid.SelectedItem = mouseOverItem.Item;
        }

        /// <summary>
        /// A null result leaves the combo's items as they were.
        /// </summary>
        private void QueryResultControl_QueryResultChangedCallback(object sender, QueryResult queryResult)
        {
            if (queryResult != null)
                PopulateInitialValueComboBox(queryResult);
        }

        private void PopulateInitialValueComboBox(QueryResult queryResult)
        {
            // An entry with an empty caption goes first as the blank choice, followed by the
            // result's columns in their order; each call assigns a new list, replacing the earlier
            // items.
            var columns = new List<QueryColumn>();
            columns.Add(new ()
            {
                Caption = string.Empty
            });

            columns.AddRange(queryResult.Columns);
            cboInitialValueColumn.ItemsSource = columns;
        }
        #endregion
    }
}
