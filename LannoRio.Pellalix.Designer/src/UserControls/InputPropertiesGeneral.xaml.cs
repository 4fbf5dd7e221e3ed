/*
 * A properties panel for an input element whose data context is an InputPresenter. It offers the
 * main shell's input definitions in a combo box, with a blank entry at index 0; choosing that
 * entry clears the presenter's definition ID. The refresh image rebuilds the list and reselects
 * the previous definition by InputID, and the admin image opens administration on the input
 * definitions. When a query result changes, its column names are translated and handed to the
 * mapped-column control.
 */
using LannoRio.Pellalix.Designer.Common;
using LannoRio.Pellalix.Designer.Modules.ReportBuilder;
using LannoRio.Pellalix.Designer.ValueConverters;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Result;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LannoRio.Pellalix.Designer.UserControls
{
  /// <summary>
  /// Interaction logic for InputPropertiesGeneral.xaml
  /// </summary>
  public partial class InputPropertiesGeneral : UserControl
  {
    public static readonly DependencyProperty PresenterContainerBuilderViewModelProperty =
        DependencyProperty.Register("PresenterContainerBuilderViewModel", typeof(PresenterContainerBuilderViewModel), typeof(InputPropertiesGeneral), new PropertyMetadata(null));
    public PresenterContainerBuilderViewModel PresenterContainerBuilderViewModel
    {
      get { return (PresenterContainerBuilderViewModel)GetValue(PresenterContainerBuilderViewModelProperty); }
      set { SetValue(PresenterContainerBuilderViewModelProperty, value); }
    }

    // Input definitions
    public static readonly DependencyProperty InputDefinitionsProperty =
        DependencyProperty.Register("InputDefinitions", typeof(ObservableCollection<InputDefinition>), typeof(InputPropertiesGeneral), new PropertyMetadata(null));
    /// <summary>
    /// Holds the list bound to the definition combo. PopulateInputDefinitionCombo replaces the
    /// whole collection instead of editing it, so bindings see a new instance on each refresh.
    /// </summary>
    public ObservableCollection<InputDefinition> InputDefinitions
    {
      get { return (ObservableCollection<InputDefinition>)GetValue(InputDefinitionsProperty); }
      set { SetValue(InputDefinitionsProperty, value); }
    }
   

    public InputPropertiesGeneral()
    {
      InitializeComponent();
      PopulateInputDefinitionCombo();
    }

    private void PopulateInputDefinitionCombo()
    {
      // Copies the shell's current definitions into a new collection, so definitions added later
      // appear only after a refresh. This cast assumes Application.Current is the App type with a
      // MainShell.
      var definitions = new ObservableCollection<InputDefinition>((System.Windows.Application.Current as App).MainShell.InputDefinitions);
      // The placeholder with an empty InputID stays at index 0, which
      // cboInputDefinitions_SelectionChanged treats as "no definition".
      definitions.Insert(0, new InputDefinition() { InputID = "" });
      InputDefinitions = definitions;
    }

    /// <summary>
    /// Auto caption width is stored as a CaptionWidth of 0 together with a stretched vertical
    /// alignment, both written as plain values on the presenter.
    /// </summary>
    private void CheckBox_Checked_AutoCaptionWidth(object sender, RoutedEventArgs e)
    {
      if (DataContext is Pellalix.Engine.ReportDefinition.Presenters.InputPresenter)
      {
        var item = (DataContext as Pellalix.Engine.ReportDefinition.Presenters.InputPresenter);
        item.CaptionWidth = 0;
        item.VerticalAlignment = System.Windows.VerticalAlignment.Stretch.ToString();
      }
    }

    private void imgAdmin_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      // The busy state is set first, because opening the administration view may take time.
      // Selecting the input definitions section must come after the view is open.
      UIServices.SetBusyState();
      (System.Windows.Application.Current as App).MainShell.DoOpenAdministration();
      (System.Windows.Application.Current as App).MainShell.SelectInputDefinitions();
    }

    private void imgRefresh_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      UIServices.SetBusyState();
      // The current item is captured before rebuilding, because it belongs to the collection that
      // is about to be discarded.
      var existingItem = cboInputDefinitions.SelectedItem as InputDefinition;
      // The collection is replaced, so selection is restored by matching the definition's
      // InputID, not by position.
      PopulateInputDefinitionCombo();
      // If nothing was selected, or the old InputID is no longer listed, no selection is restored.
      if (existingItem != null)
      {
        var match = InputDefinitions.FirstOrDefault(d => d.InputID == existingItem.InputID);
        if (match != null)
          cboInputDefinitions.SelectedItem = match;
      }
    }

    private void cboInputDefinitions_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Only the blank placeholder at index 0 is handled here. Choosing any other entry changes
      // nothing in this handler.
      if (this.cboInputDefinitions.SelectedIndex == 0)
      {
        if (DataContext is Pellalix.Engine.ReportDefinition.Presenters.InputPresenter)
        {
          var inputPresenter = (DataContext as Pellalix.Engine.ReportDefinition.Presenters.InputPresenter);
          inputPresenter.InputDefinitionId = null;
        }
      }
    }

    private void QueryResultControl_QueryResultChangedCallback(object sender, QueryResult queryResult)
    {
      // Builds the column map from the query result, with all three options turned off.
      var queryColumns = QueryResult.BuildColumnListFromQueryResult(queryResult, false, false, false);

      var converter = new TranslateConverter();
      // Each value is replaced by its translation and each key is kept, so the mapped-column
      // control gets translated display text under the original column keys.
      foreach (var item in queryColumns)
      {
        queryColumns[item.Key] = (string)converter.Convert(item.Value, null, null, null);
      }
      qcsMappedColumn.QueryColumns = queryColumns;
    }
  }
}
