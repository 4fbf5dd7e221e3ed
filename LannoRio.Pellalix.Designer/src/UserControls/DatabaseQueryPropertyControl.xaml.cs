/*
 * Code-behind for a WPF editor of a database query whose DataContext is expected to be a
 * DatabaseQueryDefinition, with txtExpression showing its Expression. Most menu handlers build a
 * fragment (a parameter caption, a variable ID, a quoted container or translation ID, a SELECT
 * alias for a special member, a filter or slider snippet), insert it at the text box caret and
 * write the whole string back to query.Expression. Setting FrameworkDbProvider binds the
 * connection combo box to a list built on first read from the shell's DatabaseEngine connections.
 * A registered message then keeps that list in sync. Dropping a BaseElement on the expression box
 * fills in the query's Database and Connection when they are empty.
 */
using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Designer.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LannoRio.Pellalix.Engine.Query.Definition;
using System.Collections.ObjectModel;
using Telerik.Windows.DragDrop;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Designer.Modules.QueryBuilder;
using Pellalix.Common.Olap;
using LannoRio.Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.Messages;
using Pellalix.Common;
using LannoRio.Pellalix.Designer.Modules.Folders.UserControls;
using LannoRio.Pellalix.Designer.Modules.QueryBuilder.UserControls;

namespace LannoRio.Pellalix.Designer.UserControls
{
  /// <summary>
  /// Interaction logic for DatabaseQueryPropertyControl.xaml
  /// </summary>
  public partial class DatabaseQueryPropertyControl
  {
    /// <summary>
    /// Stays false unless the FrameworkDbProvider setter finds exactly one matching Misc system
    /// parameter, in which case it takes that parameter's boolean value.
    /// </summary>
    public bool OfferFollowersInQueries
    {
      get
      {
        return (bool)GetValue(OfferFollowersInQueriesProperty);
      }

      set
      {
        SetValue(OfferFollowersInQueriesProperty, value);
      }
    }

    /// <summary>
    /// Registered with a default of false, so the value is false until a provider is assigned.
    /// </summary>
    public static readonly DependencyProperty OfferFollowersInQueriesProperty =
        DependencyProperty.Register("OfferFollowersInQueries", typeof(bool), typeof(DatabaseQueryPropertyControl), new PropertyMetadata(false));

    #region Instance Variables
    private FrameworkDbProvider _FrameworkDbProvider;

    /// <summary>
    /// Backing list for Connections, built on first read and then changed only by
    /// OnConnectionDeletedOrAdded.
    /// </summary>
    private ObservableCollection<QueryConnection> _connections;

    public FrameworkDbProvider FrameworkDbProvider
    {
      get
      {
        return this._FrameworkDbProvider;
      }

      // Assigning a non-null provider is what makes the combo box usable, because reading
      // Connections here builds the list only now that the provider is set.
      set
      {
        this._FrameworkDbProvider = value;

        if (this._FrameworkDbProvider != null)
        {
          this.cbConnections.ItemsSource = this.Connections;

          var sysParOfferFollowersInQueries = FrameworkDbProvider.GetSystemParameters(Engine.General.SysParam.SysParamType.Misc, "OfferFollowersInQueries");
          // A missing parameter or several parameters with that name leave OfferFollowersInQueries
          // at its current value.
          if (sysParOfferFollowersInQueries != null && sysParOfferFollowersInQueries.Count == 1)
          {
              OfferFollowersInQueries = sysParOfferFollowersInQueries[0].ParameterBoolValue;
          }
        }
      }
    }

    public DatabaseQueryPropertyControl()
    {
      InitializeComponent();

      // Registered once per instance so connections created or deleted elsewhere are reflected in
      // the combo box without rebuilding the list.
      Engine.Messages.UserControlMessages.QueryConnectionAddedOrDeletedMessage.Register(this, OnConnectionDeletedOrAdded);

      // The third argument lets both handlers run even when the text box has already marked the
      // drag events as handled.
      DragDropManager.AddDropHandler(this.txtExpression, OnDrop, true);
      DragDropManager.AddDragOverHandler(this.txtExpression, this.OnDragOver, true);

      // Both menus are filled once here from the active special members. Later changes to those
      // sets are not picked up by this instance.
      this.BuildSpecialMembersMenu();
      this.BuildSpecialMembersBasedonColumnMenu();
    }

    /// <summary>
    /// Lists friendly names alphabetically, then a separator and an "Advanced..." item. For the
    /// names Total and Average the order is Average, Total, separator, Advanced.... The click
    /// handler recognises that last item by its exact header text.
    /// </summary>
    private void BuildSpecialMembersMenu()
    {
      foreach (var m in global::Pellalix.Engine.Query.Definition.SpecialMembersHelper.SpecialMembersActive.Select(x => x.FriendlyName).OrderBy(x => x))
      {
        miInsertSpecialMember.Items.Add(new MenuItem { Header = m });
      }

      this.miInsertSpecialMember.Items.Add(new Separator());
      this.miInsertSpecialMember.Items.Add(new MenuItem { Header = "Advanced..." });
    }

    /// <summary>
    /// Same layout as BuildSpecialMembersMenu, but built from the members that are based on a
    /// column.
    /// </summary>
    private void BuildSpecialMembersBasedonColumnMenu()
    {
      foreach (var m in global::Pellalix.Engine.Query.Definition.SpecialMembersHelper.SpecialMembersForSupportActive.Select(x => x.FriendlyName).OrderBy(x => x))
      {
        miInsertSpecialMembersBasedOnColumn.Items.Add(new MenuItem { Header = m });
      }

      this.miInsertSpecialMembersBasedOnColumn.Items.Add(new Separator());
      this.miInsertSpecialMembersBasedOnColumn.Items.Add(new MenuItem { Header = "Advanced..." });
    }
    #endregion

    #region Drag & Drop Implementation

    /// <summary>
    /// Only payloads that are not a BaseElement are rejected, by clearing the effect and handling
    /// the event. Any other payload leaves the event as it arrived.
    /// </summary>
    private void OnDragOver(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
    {
      var dataobj = DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedData") as BaseElement;
      if (dataobj == null)
      {
        e.Effects = DragDropEffects.None;
        e.Handled = true;
      }
    }

    private void OnDrop(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
    {
      var data = DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedData");
      if (data is BaseElement)
      {
        HandleDrop(data);
      }
    }

    /// <summary>
    /// The dropped element is not written into the expression. The drop copies the text box content
    /// into the model and borrows only the element's database and connection, never overwriting
    /// values the query already has.
    /// </summary>
    private void HandleDrop(object draggedelem)
    {
      if (draggedelem == null)
      {
        return;
      }

      var query = this.DataContext as DatabaseQueryDefinition;
      if (query == null)
      {
        return;
      }

      string expression = this.txtExpression.Text;

      var baseEntity = draggedelem as BaseElement;
      if (baseEntity == null)
      {
        return;
      }

      // explicitly change the binding source
      if (query != null)
      {
        // Done before Database and Connection change, so the model holds the text shown in the box
        // at the moment of the drop.
        query.Expression = expression;
      }

      // take over the database and connection of the dropped element when none are set
      if (string.IsNullOrEmpty(query.Database))
      {
        query.Database = baseEntity.DatabaseName;
      }

      if (query.Connection == null)
      {
        query.Connection = baseEntity.QueryConnection;
      }
    }
    #endregion

    #region MRU button
    /// <summary>
    /// Has an effect only when the DataContext is a QueryBuilderViewModel and a PellalixFolder was
    /// chosen. Cancelling the dialog or choosing anything else leaves everything unchanged.
    /// </summary>
    private void bntOpenFolder_Click(object sender, RoutedEventArgs e)
    {
      var selectFolderWindow = new SelectFolderWindow(global::Pellalix.Common.PellalixEntityType.DatabaseQuery);
      selectFolderWindow.Title = "Select folder";
      selectFolderWindow.Height = 350;
      selectFolderWindow.Width = 300;
      var res = selectFolderWindow.ShowDialog();
      if (res == false)
      {
        return;
      }
      else
      {
        var folder = selectFolderWindow.SelectedElement as PellalixFolder;
        if (folder == null)
        {
          return;
        }

        var _DataContext = this.DataContext as QueryBuilderViewModel;
        if (_DataContext == null)
        {
          return;
        }

        _DataContext.Folder = folder;
        return;
      }
    }
    #endregion

    #region Parameter button

    private void miInsertParameter_Click(object sender, RoutedEventArgs e)
    {
      DatabaseQueryDefinition query = this.DataContext as DatabaseQueryDefinition;
      if (query == null)
      {
        return;
      }

      // A query with no parameters returns without opening the selection dialog.
      if (query.Parameters.Count < 1)
      {
        return;
      }

      var app = (Application.Current as App);
      var wnd = new SelectQueryElementDialog(query, QueryStructureElement.QueryStructureType.PARAMETERS);
      wnd.Owner = app.MainShell;
      var res = wnd.ShowDialog();
      if (res == false)
      {
        return;
      }

      var selectedElement = wnd.SelectedElement;
      if (selectedElement == null)
      {
        return;
      }

      var str = query.Expression;
      // The caret index of the text box is used as a position in query.Expression, so both are
      // assumed to hold the same text.
      var index = this.txtExpression.SelectionStart;
      str = str.Insert(index, selectedElement.Caption);
      query.Expression = str;

    }
    #endregion

    #region Connection DropDown

    /// <summary>
    /// Only the first newly selected item is used. A cleared selection adds no items and keeps the
    /// query's current connection, and an item that is not a QueryConnection sets the connection to
    /// null.
    /// </summary>
    private void cbConnections_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // set the selected connection
      if (e.AddedItems.Count < 1)
      {
        return;
      }

      DatabaseQueryDefinition query = this.DataContext as DatabaseQueryDefinition;
      if (query != null)
      {
        query.Connection = e.AddedItems[0] as QueryConnection;
      }
    }

    /// <summary>
    /// Ignores connections to other server types and matches existing entries by ID. An add is
    /// skipped when the ID is already listed, and a delete of an unknown ID does nothing, so the
    /// list never holds the same ID twice. Because the list is an ObservableCollection, the combo
    /// box updates on its own.
    /// </summary>
    public void OnConnectionDeletedOrAdded(ConnectionCreatedOrDeletedPayload payload)
    {
      if (payload.Connection.ServerType != ServerTypes.DatabaseEngine)
      {
        return;
      }

      var queryConnectionExisting = this.Connections.Where(p => p.ID == payload.Connection.ID).FirstOrDefault();

      if (payload.Deleted == false)
      {
        if (queryConnectionExisting == null)
        {
          this.Connections.Add(payload.Connection);
        }
      }
      else
      {
        if (queryConnectionExisting != null)
        {
          this.Connections.Remove(queryConnectionExisting);
        }
      }
    }

    /// <summary>
    /// Returns null until a FrameworkDbProvider is set. After that it builds the list once from the
    /// main shell's connections and returns the same instance on every later read.
    /// </summary>
    public ObservableCollection<QueryConnection> Connections
    {
      get
      {
        if (this._connections == null && this.FrameworkDbProvider != null)
        {
          // only use processing instruction
          var connections = (Application.Current as App).MainShell.Connections.Where(x => x.ServerType == ServerTypes.DatabaseEngine);
          this._connections = new ObservableCollection<QueryConnection>();
          foreach (var connection in connections)
          {
            this._connections.Add(connection);
          }
        }
        return this._connections;
      }


    }
    #endregion

    #region Misc Buttons

    private void miInsertDatabaseFromConnection_Click(object sender, RoutedEventArgs e)
    {
      var query = this.DataContext as DatabaseQueryDefinition;
      if (query == null)
      {
        return;
      }

      var str = query.Expression;
      var index = this.txtExpression.SelectionStart;
      // Inserts a fixed placeholder token rather than a concrete database name.
      str = str.Insert(index, "<<USE_CONNECTION_DATABASE>>");
      query.Expression = str;
    }


    // selection box
    private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      if (this.DataContext == null)
      {
        return;
      }

      var app = (Application.Current as App);
      var wnd = new ExpressionWindow();
      wnd.Owner = app.MainWindow;
      wnd.Width = 700;
      wnd.Height = 500;
      wnd.DataContext = this.DataContext;
      wnd.ShowDialog();
    }
    #endregion

    /// <summary>
    /// Inserts the variable's ID unquoted at the caret. The new string is built from the text box
    /// content rather than from query.Expression.
    /// </summary>
    private void miInsertGlobalVariable_Click(object sender, RoutedEventArgs e)
    {
      var app = Application.Current as App;
      var wnd = new SelectObjectFromList(app.MainShell.CurrentProvider, null);
      wnd.Owner = app.MainShell;
      wnd.Type = SelectObjectTypes.GlobalVariables;

      var res = wnd.ShowDialog();
      if (res == false)
      {
        return;
      }
      var globalVariable = wnd.SelectedObject as GlobalVariable;
      if (globalVariable == null)
      {
        return;
      }

      var _DataContext = this.DataContext as DatabaseQueryDefinition;
      if (_DataContext == null)
      {
        return;
      }

      var str = this.txtExpression.Text;
      var index = this.txtExpression.SelectionStart;
      str = str.Insert(index, globalVariable.VariableID);
      _DataContext.Expression = str;
    }

    /// <summary>
    /// The container ID is wrapped in single quotes, so an ID of 42 becomes '42' at the caret.
    /// </summary>
    private void miInsertRCID_Click(object sender, RoutedEventArgs e)
    {
      var app = Application.Current as App;
      var wnd = new SelectObjectFromList(app.MainShell.CurrentProvider, null);
      wnd.Owner = app.MainShell;
      wnd.Type = SelectObjectTypes.ReportContainer;

      var res = wnd.ShowDialog();
      if (res == false)
      {
        return;
      }
      var reportContainer = wnd.SelectedObject as Engine.ReportDefinition.Containers.ReportContainer;
      if (reportContainer == null)
      {
        return;
      }

      var _DataContext = this.DataContext as DatabaseQueryDefinition;
      if (_DataContext == null)
      {
        return;
      }

      var str = this.txtExpression.Text;
      var index = this.txtExpression.SelectionStart;
      str = str.Insert(index, "'" + reportContainer.ID + "'");
      _DataContext.Expression = str;
    }

    /// <summary>
    /// The custom filter and image slider submenus are rebuilt from the parent query builder's view
    /// model each time the menu opens, and ContextMenu_Closed resets them. Without a
    /// DatabaseQueryBuilderUserControl ancestor they are not built.
    /// </summary>
    private void ContextMenu_Opened(object sender, RoutedEventArgs e)
    {
      var parentControl = Functions.FindVisualParent<DatabaseQueryBuilderUserControl>(this);

      if (parentControl != null)
      {
        ExpressionControl.BuildCustomFilterMenu(this.miInsertCustomFilter, CustomFilterValueMenu_Click, parentControl.DataContext as DatabaseQueryBuilderViewModel);
        ExpressionControl.BuildImageSliderRowPropertiesMenu(this.miInsertImageSlider, ImageSliderRowPropertiesValueMenu_Click, parentControl.DataContext as DatabaseQueryBuilderViewModel);
      }
    }

    private void ContextMenu_Closed(object sender, RoutedEventArgs e)
    {
      ExpressionControl.ResetMenu(this.miInsertCustomFilter);
      ExpressionControl.ResetMenu(this.miInsertImageSlider);
    }

    /// <summary>
    /// ParseMenuItem turns the clicked item into the filter's ID, name, default value, value and
    /// the text to insert. The text goes into the expression first, and then the view model is
    /// asked to record the filter default.
    /// </summary>
    private void CustomFilterValueMenu_Click(object sender, RoutedEventArgs e)
    {
      var parentControl = Functions.FindVisualParent<DatabaseQueryBuilderUserControl>(this);
      if (parentControl != null)
      {
        var databaseQueryBuilderViewModel = parentControl.DataContext as DatabaseQueryBuilderViewModel;
        if (databaseQueryBuilderViewModel == null)
        {
          return;
        }

        var menuItem = sender as MenuItem;
        if (menuItem == null)
        {
          return;
        }
        // get the value from the menu item and create the syntax to be inserted into the query
        string filterID, filterName, defaultValue, value, textToInsert;
        ExpressionControl.ParseMenuItem(menuItem, out filterID, out filterName, out defaultValue, out value, out textToInsert);

        var query = this.DataContext as DatabaseQueryDefinition;
        if (query == null)
        {
          return;
        }

        var str = this.txtExpression.Text;
        var index = this.txtExpression.SelectionStart;
        str = str.Insert(index, textToInsert);
        query.Expression = str;

        databaseQueryBuilderViewModel.AddCustomFilterDefaultIfNeeded(filterID, filterName, defaultValue, value, textToInsert);

        if (String.IsNullOrWhiteSpace(defaultValue) == true)
        {
          var dlg = new UserInfoDialog("This Hybrid Filter does not have a default value. The query may not run.", "HybridFilter default", UserDialogTypes.UserWarning);
        }
      }
    }

    /// <summary>
    /// The header is lower-cased and wrapped in double underscores, then inserted as an alias of a
    /// literal X. A header of Caption becomes caption, then caption__, then __caption__, giving X
    /// as '__caption__'.
    /// </summary>
    private void ImageSliderRowPropertiesValueMenu_Click(object sender, RoutedEventArgs e)
    {
      var parentControl = Functions.FindVisualParent<DatabaseQueryBuilderUserControl>(this);
      if (parentControl != null)
      {
        if (!(parentControl.DataContext is DatabaseQueryBuilderViewModel))
        {
          return;
        }

        var menuItem = sender as MenuItem;
        if (menuItem == null)
        {
          return;
        }

        var query = this.DataContext as DatabaseQueryDefinition;
        if (query == null)
        {
          return;
        }

        var str = this.txtExpression.Text;
        var index = this.txtExpression.SelectionStart;
        string columnName = menuItem.Header.ToString().ToLower();
        columnName = columnName.Insert(columnName.Length, "__");
        columnName = columnName.Insert(0, "__");
        str = str.Insert(index, "X as '" + columnName + "'");
        query.Expression = str;
      }
    }

    /// <summary>
    /// SelectionChanged bubbles up from nested selectors such as the connections combo box.
    /// Checking OriginalSource limits the work to tab switches of this tab control.
    /// </summary>
    private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // tabItemUsage.
      if (e.OriginalSource == this.tabControl && this.tabItemUsage.IsSelected && this.DataContext != null)
      {
        UIServices.SetBusyState();
        // Assigning the ID is what triggers the dependency list to load, so the busy state is set
        // just before it.
        this.elementDependenciesControl.ElementId = (this.DataContext as DatabaseQueryDefinition).ID;
      }
    }

    /// <summary>
    /// Marking the event handled stops the context menu from opening while the parent view model
    /// reports a read-only system element, so none of the insert commands can run then.
    /// </summary>
    private void ContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
    {
      var parentControl = Functions.FindVisualParent<DatabaseQueryBuilderUserControl>(this);
      if (parentControl != null)
      {
        var vm = parentControl.DataContext as DatabaseQueryBuilderViewModel;
        if (vm != null && vm.IsSystemElementAndReadOnly)
        {
          e.Handled = true;
        }
      }
    }

    /// <summary>
    /// Focus always goes to the name box. Unless the whole name is a &lt;&lt;...&gt;&gt;
    /// placeholder, the caret is placed after the last character.
    /// </summary>
    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
      this.tbName.Focus();
      if (this.tbName.Text.StartsWith("<<") && this.tbName.Text.EndsWith(">>"))
      {
        this.tbName.SelectAll();
        // indicates that the report used a temporary name and needs to be replaced by the user, in such a case we want to 
        // select the text so that the user can type the new name immediately
        return;
      }
      this.tbName.CaretIndex = this.tbName.Text.Length;
      return;
    }

    private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
    }

    private void miInsertSpecialMember_Click(object sender, RoutedEventArgs e)
    {
      var query = this.DataContext as DatabaseQueryDefinition;
      if (query == null)
      {
        return;
      }

      // The "Advanced..." entry added by BuildSpecialMembersMenu opens the full special members
      // window instead of inserting a member directly.
      if ((e.OriginalSource as MenuItem).Header as string == "Advanced...")
      {
        ShowAdvancedSpecialCalculatedMembers(query);
        return;
      }

      // The menu shows friendly names, so the header is mapped back to the unique name. With a
      // unique name U, the inserted text is SELECT <value> AS U, where <value> is literal text.
      var uniqueName = global::Pellalix.Engine.Query.Definition.SpecialMembersHelper.GetUniqueNameForFriendlyName((e.OriginalSource as MenuItem).Header as string);
      var str = query.Expression;
      var index = this.txtExpression.SelectionStart;
      str = str.Insert(index, "SELECT <value> AS " + uniqueName);
      query.Expression = str;
    }

    private void ShowAdvancedSpecialCalculatedMembers(DatabaseQueryDefinition query)
    {
      var wnd = new SpecialMembersWindow(false, false, null);
      wnd.Owner = (Application.Current as App).MainShell;
      var res = wnd.ShowDialog();

      // GetValueOrDefault treats a null dialog result the same as a cancel.
      if (res.GetValueOrDefault() == true)
      {
        if (wnd.SelectedSpecialMember == null)
        {
          return;
        }

        var str = query.Expression;
        var index = this.txtExpression.SelectionStart;
        str = str.Insert(index, "SELECT <value> AS " + wnd.SelectedSpecialMember.UniqueName);
        query.Expression = str;
      }
    }

    /// <summary>
    /// Resolves the clicked friendly name to a unique name and then to the column-based special
    /// member. The column name is then requested in InsertSpecialCalculatedMemberBasedOnColumn.
    /// </summary>
    private void mnuInsertSpecialMemberBasedOnMember_Click(object sender, RoutedEventArgs e)
    {
      var query = this.DataContext as DatabaseQueryDefinition;
      if (query == null)
      {
        return;
      }

      if ((e.OriginalSource as MenuItem).Header as string == "Advanced...")
      {
        ShowAdvancedSpecialCalculatedMembersBasedOnMember(query);
        return;
      }

      var specialMember = global::Pellalix.Engine.Query.Definition.SpecialMembersHelper.GetSpecialMemberBasedOnColumnForUniqueName(global::Pellalix.Engine.Query.Definition.SpecialMembersHelper.GetUniqueNameBasedOnColumnForFriendlyName((e.OriginalSource as MenuItem).Header as string));
      InsertSpecialCalculatedMemberBasedOnColumn(query, specialMember);
    }

    /// <summary>
    /// Same flow as ShowAdvancedSpecialCalculatedMembers, but the chosen member still needs a
    /// column name before anything is inserted.
    /// </summary>
    private void ShowAdvancedSpecialCalculatedMembersBasedOnMember(DatabaseQueryDefinition query)
    {
      var wnd = new SpecialMembersWindow(true, true, null);
      wnd.Owner = (Application.Current as App).MainShell;
      var res = wnd.ShowDialog();

      if (res.GetValueOrDefault() == true)
      {
        if (wnd.SelectedSpecialMember == null)
        {
          return;
        }

        InsertSpecialCalculatedMemberBasedOnColumn(query, wnd.SelectedSpecialMember);
      }
    }

    /// <summary>
    /// Asks for a column name, trims surrounding spaces, and lets SpecialMembersHelper combine it
    /// with the member into the alias used in the inserted SELECT &lt;value&gt; AS clause.
    /// </summary>
    private void InsertSpecialCalculatedMemberBasedOnColumn(DatabaseQueryDefinition query, global::Pellalix.Engine.Query.Definition.SpecialMember specialMember)
    {
      // select column
      var wnd = new EnterTextWindow("Insert Special Calculated Member Based on column", "Column name:");
      var res = wnd.ShowDialog();
      if (res == false)
      {
        return;
      }
      var columnName = wnd.EnteredText.Trim();
      var uniqueName = global::Pellalix.Engine.Query.Definition.SpecialMembersHelper.GetUniqueNameBasedOnColumn(specialMember, columnName);

      var str = query.Expression;
      var index = this.txtExpression.SelectionStart;
      str = str.Insert(index, "SELECT <value> AS " + uniqueName);
      query.Expression = str;
    }

    /// <summary>
    /// Opens the special calculated member window modally with no data context and its combo box
    /// shown.
    /// </summary>
    private void imgHelp_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      var app = (Application.Current as App);
      var wnd = new SpecialCalculatedMemberWindow();
      wnd.Owner = app.MainWindow;
      wnd.DataContext = null;
      wnd.ShowComboBox = true;
      wnd.ShowDialog();
    }

    private void miInsertTranslation_Click(object sender, RoutedEventArgs e)
    {
      var query = this.DataContext as DatabaseQueryDefinition;
      if (query == null)
      {
        return;
      }

      var app = (Application.Current as App);
      if (app == null)
      {
        return;
      }
      // Set before the translation list window is created and shown, while its contents are being
      // prepared.
      UIServices.SetBusyState();

      var wnd = new SelectObjectFromList(app.MainShell.CurrentProvider, null);
      wnd.Type = SelectObjectTypes.Translations;
      wnd.Height = 600;
      wnd.Owner = app.MainShell;

      var res = wnd.ShowDialog();
      if (res == false)
      {
        return;
      }

      var translation = wnd.SelectedObject as Translation;

      if (translation == null)
      {
        return;
      }

      var str = query.Expression;
      var index = this.txtExpression.SelectionStart;
      // Descriptions longer than 20 characters are cut to their first 20 characters plus "...", so
      // a 25-character description shows as 20 characters and an ellipsis.
      var description = translation.Description.Length > 20 ? translation.Description.Substring(0, 20) + "..." : translation.Description;
      str = str.Insert(index, "'" + translation.ID + "' /* " + description + " */");
      query.Expression = str;
    }
  }

}
