using LannoRio.Pellalix.Designer.Common;
using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.Containers;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder.UserControls
{
    /// <summary>
    /// Interaction logic for ExpressionControl.xaml
    /// </summary>
    public partial class ExpressionControl : UserControl
    {
        private bool isUpdatingComboBoxWithNew;

        public static readonly DependencyProperty DocTypesProperty = DependencyProperty.Register("DocTypes", typeof(ObservableCollection<DocTypeSimple>), typeof(ExpressionControl), new PropertyMetadata(new ObservableCollection<DocTypeSimple>()));
        public ObservableCollection<DocTypeSimple> DocTypes
        {
            get { return (ObservableCollection<DocTypeSimple>)GetValue(DocTypesProperty); }
            set { SetValue(DocTypesProperty, value); }
        }

        public static readonly DependencyProperty ShowCaptionProperty = DependencyProperty.Register("ShowCaption", typeof(bool), typeof(ExpressionControl), new PropertyMetadata(true, new PropertyChangedCallback(ShowCaptionChangedCallback)));
        public static readonly DependencyProperty IsFilterElementProperty = DependencyProperty.Register("IsFilterElement", typeof(bool), typeof(ExpressionControl), new PropertyMetadata(false));

        public bool IsFilterElement
        {
            get
            {
                return (bool)GetValue(IsFilterElementProperty);
            }
            set
            {
                SetValue(IsFilterElementProperty, value);
            }
        }

        public bool ShowCaption
        {
            get
            {
                return (bool)GetValue(ShowCaptionProperty);
            }
            set
            {
                SetValue(ShowCaptionProperty, value);
                // This runs only when ShowCaption is assigned from code. The callback above covers
                // every other way the value is set.
                if (value == false)
                {
                    this.rdCaptionRow.Height = new GridLength(0);
                    this.spHeader.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// This callback is needed because XAML and bindings set the dependency property directly
        /// and never run the CLR setter of ShowCaption.
        /// </summary>
        private static void ShowCaptionChangedCallback(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ExpressionControl ecp = o as ExpressionControl;
            if (ecp != null)
            {
                // This is true only when the new value is a boxed false. The caption row is
                // collapsed but is never restored here when the value goes back to true.
                if (e.NewValue as bool? == false)
                {
                    ecp.rdCaptionRow.Height = new GridLength(0);
                    ecp.spHeader.Visibility = Visibility.Collapsed;
                }
            }
        }

        string _content = String.Empty;
        List<string> columnTypes = new List<string>();
        ObservableCollection<DocTypeSimple> docTypes = new ObservableCollection<DocTypeSimple>();
        List<string> formats = new List<string>();

        Dictionary<string, string> columnTypesToFormatStringMapping = new Dictionary<string, string>();
        Dictionary<string, string> columnTypesToDescriptionMapping = new Dictionary<string, string>();
        Dictionary<string, string> docTypesToDescriptionMapping = new Dictionary<string, string>();

        Dictionary<string, string> columnTypesToCategoryMapping = new Dictionary<string, string>();
        Dictionary<string, string> docTypesToCategoryMapping = new Dictionary<string, string>();


        public ExpressionControl()
        {
            InitializeComponent();

            // The adorner draws the selection highlight of the expression box. Its layer is
            // the AdornerDecorator around the box in ExpressionControl.xaml.
            var adornerLayer = AdornerLayer.GetAdornerLayer(this.txtExpression);
            adornerLayer.Add(new SelectionHighlightAdorner(this.txtExpression));

            formats = new List<string>();
            // These presets carry their own quotes, in the same form that
            // cboFormatString_LostFocus stores.
            formats.Add("\"#0.0%\"");
            formats.Add("\"Percent\"");
            formats.Add("\"#0.0\"");
            formats.Add("\"#,#\"");
            formats.Add("\"#\"");

            this.cboFormatString.ItemsSource = formats;
            SetColumnTypesCombo();
            SetDocTypesCombo();

            this.DataContextChanged += new DependencyPropertyChangedEventHandler(ExpressionControl_DataContextChanged);
        }

        public static readonly DependencyProperty HideColumnTypeProperty = DependencyProperty.Register("HideColumnType", typeof(bool), typeof(ExpressionControl), new PropertyMetadata(false));
        /// <summary>
        /// Gets or sets indication whether column type element should be visible
        /// </summary>
        public bool HideColumnType
        {
            get
            {
                return (bool)GetValue(HideColumnTypeProperty);
            }
            set
            {
                SetValue(HideColumnTypeProperty, value);
            }
        }

        public static readonly DependencyProperty MetaDataOfSelectedColumnTypeProperty = DependencyProperty.Register("MetaDataOfSelectedColumnType", typeof(string), typeof(ExpressionControl), new PropertyMetadata(string.Empty));
        /// <summary>
        /// Gets or sets MetaData of selected column type as string 
        /// </summary>
        public string MetaDataOfSelectedColumnType
        {
            get
            {
                return (string)GetValue(MetaDataOfSelectedColumnTypeProperty);
            }
            set
            {
                SetValue(MetaDataOfSelectedColumnTypeProperty, value);
            }
        }

        private void SetColumnTypesCombo()
        {
            columnTypesToDescriptionMapping = CalculatedMemberPropertyControl.GetColumnTypesDescriptions();
            this.columnTypes = CalculatedMemberPropertyControl.GetColumnTypes(columnTypesToFormatStringMapping, columnTypesToCategoryMapping);

            this.cboColumnType.ItemsSource = this.columnTypes;
        }

        private void SetDocTypesCombo()
        {
            // DocTypes is replaced with a new collection below, so the old selection is found
            // again by ID rather than by reference.
            DocTypeSimple previouslySelectedDocType = this.cboDocType.SelectedItem as DocTypeSimple;
            DocTypes = CalculatedMemberPropertyControl.BuildDocTypes();
            if (previouslySelectedDocType != null)
                this.cboDocType.SelectedItem = DocTypes.SingleOrDefault(i => i.ID == previouslySelectedDocType.ID);

            docTypesToDescriptionMapping = CalculatedMemberPropertyControl.GetDocTypesDescriptions();

            App app = Application.Current as App;

            // Add throws if two entries share an ID, so IDs in MainShell.DocTypes are assumed to
            // be unique.
            docTypesToCategoryMapping.Clear();
            foreach (DocType docType in app.MainShell.DocTypes)
            {
                docTypesToCategoryMapping.Add(docType.ID, docType.Category);
            }
        }

        private void cboColumnType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The description mapping is passed in so that the metadata text matches the newly
            // selected type.
            MetaDataOfSelectedColumnType = CalculatedMemberPropertyControl.GetColumnTypeMetaData(e, columnTypesToDescriptionMapping, null);   
        }


        public bool IsStaticMember { get; set; }

        /// <summary>
        /// Handles the DataContextChanged event of the user control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
         private void ExpressionControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Refresh();

            // The doc type list is rebuilt on each data context change, so that doc types added
            // elsewhere are shown.
            if (!HideColumnType) // if the column type is shown, refresh the drop down list
                SetDocTypesCombo();

            // also refresh format string combox if selected one is not in the list -> add it
            if ((DataContext as QueryBuilderViewModel)?.SelectedElement != null && (DataContext as QueryBuilderViewModel).SelectedElement is QueryDefinitionBaseElement)
            {
                // The element's current format string is added to the combo when it is missing, so
                // that custom formats stay visible.
                AddItemIfNeeeded(this.cboFormatString, ((DataContext as QueryBuilderViewModel).SelectedElement as QueryDefinitionBaseElement).FormatString);
            }
        }

        /// <summary>
        /// Refreshes the user control
        /// </summary>
        public void Refresh()
        {
            QueryBuilderViewModel viewModel = DataContext as QueryBuilderViewModel;
            if (viewModel == null)
                return;

            if (viewModel.IsSelectedMemberStaticWhere)
                this.IsStaticMember = true;
            else
                this.IsStaticMember = false;

            // A filter element is either a static where member or a design-time filter member.
            this.IsFilterElement = viewModel.IsSelectedMemberStaticWhere || viewModel.IsSelectedMemberDesigntimeFilter;
        }

        /// <summary>
        /// Handles the LostFocus event of the cboFormatString control.
        /// When done Combo for Format string, get the text value and try to save it
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void cboFormatString_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!(sender is ComboBox))
                return;

            // get the string representing the format string
            string result = string.Empty;
            // A selected string item is preferred. Otherwise the typed text of the editable combo
            // is used.
            if ((sender as ComboBox).SelectedValue != null && (sender as ComboBox).SelectedValue is string)
                result = (((sender as ComboBox).SelectedValue).ToString());
            else
                result = (sender as ComboBox).Text;

            // if it is empty, ignore it
            if (string.IsNullOrWhiteSpace(result)) return;
            // add needed quotes at start 
            if (!result.StartsWith("\"")) result = "\"" + result;
            // add needed quotes at end
            if (!result.EndsWith("\"")) result = result + "\"";

            // add the combo item if not in list
            AddItemIfNeeeded(sender as ComboBox, result);
            
            // Set it to the selected element
            QueryBuilderViewModel qbvm = DataContext as QueryBuilderViewModel;

            if (qbvm == null)
                return;

            if (qbvm.SelectedElement is QueryDefinitionBaseElement)
                (qbvm.SelectedElement as QueryDefinitionBaseElement).FormatString = result;
        }

        /// <summary>
        /// Adds the item to combobox if it is not in list
        /// </summary>
        /// <param name="comboBox">The combo box.</param>
        /// <param name="value">The value.</param>
        private void AddItemIfNeeeded(ComboBox comboBox, string value)
        {
            bool found = false;
            // The comparison is exact and case-sensitive. A value not found is appended to the
            // formats list, which is the format combo's items source.
            foreach (var item in comboBox.ItemsSource)
            {                
                if (item is string && (item as string).Equals(value)) 
                    found = true;
            }
            if (!found)
                formats.Add(value);
        }

        #region EventHandlers

        /// <summary>
        /// Handles the OnClick event of the miInsertParameter control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void miInsertParameter_Click(object sender, RoutedEventArgs e)
        {
            QueryBuilderViewModel viewModel = DataContext as QueryBuilderViewModel;
            if (viewModel == null)
                return;

            App currentApp = Application.Current as App;

            // show dialog 
            SelectQueryElementDialog selectElementDialog = new SelectQueryElementDialog(viewModel, QueryStructureElement.QueryStructureType.PARAMETERS);
            selectElementDialog.Owner = currentApp.MainShell;
            if (selectElementDialog.ShowDialog() == false)
                return;

            // get new selected object
            QueryDefinitionBaseElement baseElement = selectElementDialog.SelectedElement;
            if (baseElement == null)
                return;

            // insert in the query
            string newExpression = this.txtExpression.Text;
            // The text is inserted at the caret, and any selected text is left in place. The
            // result is written to the view model, and the TwoWay binding then pushes it back into
            // the text box.
            int locationInstert = this.txtExpression.SelectionStart;
            newExpression = newExpression.Insert(locationInstert, baseElement.Caption);
            viewModel.SelectedElementExpression = newExpression;
        }

        /// <summary>
        /// Handles the Click event of the miFindAndReplace control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void miFindAndReplace_Click(object sender, RoutedEventArgs e)
        {
            FindAndReplace();
        }

        /// <summary>
        /// Handles the CanExecute event of the replace command binding.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void ReplaceCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Replace is always available in the expression box. Marking the event handled stops
            // it from reaching outer bindings.
            e.CanExecute = true;
            e.Handled = true;
        }

        /// <summary>
        /// Handles the Executed event of the replace command binding.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void ReplaceExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            FindAndReplace();
            e.Handled = true;
        }

        /// <summary>
        /// Finds the and replace.
        /// </summary>
        private void FindAndReplace()
        {
            App currentApp = Application.Current as App;

            FindAndReplaceWindow replaceWindow = new FindAndReplaceWindow(this.txtExpression.SelectedText, DataContext as QueryBuilderViewModel);
            replaceWindow.Owner = currentApp.MainShell;
            replaceWindow.TextBox = this.txtExpression;
            replaceWindow.ShowDialog();
        }

        /// <summary>
        /// Handles the Click event of the miInsertGlobalVariable control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void miInsertGlobalVariable_Click(object sender, RoutedEventArgs e)
        {
            QueryBuilderViewModel viewModel = DataContext as QueryBuilderViewModel;
            if (viewModel == null)
                return;

            App currentApp = Application.Current as App;
             
            SelectObjectFromList selectElementDialog = new SelectObjectFromList(viewModel.FrameworkDbProvider);
            selectElementDialog.Owner = currentApp.MainShell;
            selectElementDialog.Type = SelectObjectTypes.GlobalVariables;
            if (selectElementDialog.ShowDialog() == false)
                return;

            // get new selected object
            GlobalVariable glv = selectElementDialog.SelectedObject as GlobalVariable;
            if (glv == null)
                return;

            // insert in the query
            string newExpression = this.txtExpression.Text;
            int locationInstert = this.txtExpression.SelectionStart;
            // The global variable is inserted by its VariableID.
            newExpression = newExpression.Insert(locationInstert, glv.VariableID);
            viewModel.SelectedElementExpression = newExpression;
        }

        /// <summary>
        /// Image_s the mouse left button down.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void Image_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.DataContext == null)
                return;

            App currentApp = Application.Current as App;
            ExpressionWindow window = new ExpressionWindow();
            window.Owner = currentApp.MainWindow;
            window.Width = 700;
            window.Height = 500;
            // The editor window shares this data context, so its edits go to the same view model
            // and selected element.
            window.DataContext = this.DataContext;
            window.ShowDialog();
        }

        private void txtExpression_GotFocus(object sender, RoutedEventArgs e)
        {
            // This keeps the text at focus time, so that LostFocus can tell whether the user
            // edited it.
            this._content = this.txtExpression.Text;
        }

        private void txtExpression_LostFocus(object sender, RoutedEventArgs e)
        {
            // The notice appears only for static members whose expression actually changed. The
            // FadeOut storyboard takes its opacity from 1 to 0 over five seconds.
            if (this.IsStaticMember && this._content != txtExpression.Text)
            {
                System.Windows.Media.Animation.Storyboard sb = (System.Windows.Media.Animation.Storyboard)FindResource("FadeOut");
                sb.Begin(this.tbExpressionChanged);
            }
        }

        /// <summary>
        /// Miinsert RCID_s the click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void miInsertRCID_Click(object sender, RoutedEventArgs e)
        {
            QueryBuilderViewModel viewModel = DataContext as QueryBuilderViewModel;
            if (viewModel == null)
                return;

            App currentApp = Application.Current as App;

            SelectObjectFromList selectElementDialog = new SelectObjectFromList(viewModel.FrameworkDbProvider);
            selectElementDialog.Owner = currentApp.MainShell;
            selectElementDialog.Type = SelectObjectTypes.ReportContainer;
            if (selectElementDialog.ShowDialog() == false)
                return;

            ReportContainer repContainer = selectElementDialog.SelectedObject as ReportContainer;
            if (repContainer == null)
                return;

            // insert in the query
            string newExpression = this.txtExpression.Text;
            int locationInstert = this.txtExpression.SelectionStart;
            // The report container ID is inserted in single quotes.
            newExpression = newExpression.Insert(locationInstert, "'" + repContainer.ID + "'");
            viewModel.SelectedElementExpression = newExpression;
        }


        /// <summary>
        /// Handles the Click event of the miInsertDocType control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void miInsertDocType_Click(object sender, RoutedEventArgs e)
        {
            QueryBuilderViewModel viewModel = DataContext as QueryBuilderViewModel;
            
            if (viewModel == null)
                return;

            App currentApp = Application.Current as App;

            SelectObjectFromList selectElementDialog = new SelectObjectFromList(viewModel.FrameworkDbProvider);
            selectElementDialog.Owner = currentApp.MainShell;
            selectElementDialog.Type = SelectObjectTypes.DocType;
            if (selectElementDialog.ShowDialog() == false)
                return;

            DocType docType = selectElementDialog.SelectedObject as DocType;
            if (docType == null)
                return;

            // insert in the query
            string newExpression = this.txtExpression.Text;
            int locationInstert = this.txtExpression.SelectionStart;
            // The doc type is inserted by name in single quotes, not by ID.
            newExpression = newExpression.Insert(locationInstert, "'" + docType.Name + "'");
            viewModel.SelectedElementExpression = newExpression;
        }

        private void miInsertTranslation_Click(object sender, RoutedEventArgs e)
        {
            QueryBuilderViewModel viewModel = DataContext as QueryBuilderViewModel;
            if (viewModel == null)
                return;

            App currentApp = Application.Current as App;
            if (currentApp == null)
                return;

            UIServices.SetBusyState();

            SelectObjectFromList selectElementDialog = new SelectObjectFromList(currentApp.MainShell.CurrentProvider);
            selectElementDialog.Type = SelectObjectTypes.Translations;
            selectElementDialog.Height = 600;
            selectElementDialog.Owner = currentApp.MainShell;
            if (selectElementDialog.ShowDialog() == false)
                return;

            Translation trans = selectElementDialog.SelectedObject as Translation;
            if (trans == null)
                return;

            // insert in the query
            string newExpression = this.txtExpression.Text;
            int locationInstert = this.txtExpression.SelectionStart;
            // Descriptions longer than 20 characters are cut to their first 20 characters plus
            // "...". A 25-character description therefore shows 20 characters followed by "...".
            string descr = trans.Description.Length > 20 ? trans.Description.Substring(0,20) + "..." : trans.Description;
            newExpression = newExpression.Insert(locationInstert, "\"" + trans.ID + "\" /* " + descr  + " */");
            viewModel.SelectedElementExpression = newExpression;

        }
        #endregion

        /// <summary>
        /// Handles the MouseLeftButtonDown event of the imgHelp control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void imgHelp_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            QueryBuilderViewModel viewModel = DataContext as QueryBuilderViewModel;
            if (viewModel == null)
                return;

            
            QueryDefinitionBaseElement baseElement = viewModel.SelectedElement as QueryDefinitionBaseElement;
            
            if (baseElement == null)
                return;

            App currentApp = Application.Current as App;

            SpecialCalculatedMemberWindow window = new SpecialCalculatedMemberWindow();
            window.Owner = currentApp.MainWindow;
            window.DataContext = baseElement;
            window.ShowDialog();
        }

        #region Custom Filter / Doc Filter

        /// <summary>
        /// Handles the Opened event of the ContextMenu control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // only enabled for doc type id elements
            this.miInsertDocType.IsEnabled = !((DataContext as QueryBuilderViewModel).SelectedElement is QueryDefinitionBaseElement && !QueryBuilderViewModel.IsBaseElementDocTypeIdMember((DataContext as QueryBuilderViewModel).SelectedElement as QueryDefinitionBaseElement));

            // Fill custom filter menu
            BuildCustomFilterMenu(miInsertCustomFilter, ValueMenu_Click, DataContext as QueryBuilderViewModel);
        }

        /// <summary>
        /// Handles the Closed event of the ContextMenu control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            // The built entries are cleared on close, so that the next open does not add them a
            // second time.
            ResetMenu(miInsertCustomFilter);
        }


        /// <summary>
        /// Resets the menu.
        /// </summary>
        /// <param name="menuItem">The menu item.</param>
        public static void ResetMenu(MenuItem menuItem)
        {
            menuItem.Items.Clear();
        }

        /// <summary>
        /// Builds the custom filter menu.
        /// </summary>
        /// <param name="menuItem">The menu item.</param>
        /// <param name="valueMenu_Click">The on value menu clicked.</param>
        public static void BuildCustomFilterMenu(MenuItem menuItem, Action<object, RoutedEventArgs> valueMenu_Click, BaseViewModel viewModel)
        {
            var itemsPanelTemplate = GetMenutItemTemplate();

            if (menuItem != null && viewModel != null)
            {
                var customFilters = viewModel.FrameworkDbProvider.GetCustomFilters();

                if (customFilters == null || customFilters.Count == 0)
                    return;

                // Sort custom filters alphabetically
                customFilters = customFilters.OrderBy(x => x.Name).ToList();

                // Up to 25 filters are shown as one flat list. Beyond that they are grouped under
                // one submenu per upper-cased first letter. For example, 30 filters named Apple,
                // Avocado and Berry… give the submenus "A", "B", and so on, and each submenu holds
                // its own filters.
                if (customFilters.Count <= 25)
                {
                    // Create one menu item per custom filter
                    foreach (var item in customFilters)
                    {
                        MenuItem defaultMenu = CreateOneMenuWithValueMenus(valueMenu_Click, item, itemsPanelTemplate);
                        menuItem.Items.Add(defaultMenu);
                    }
                }
                else
                {
                    // Lets have sub menu of  one letter per custom filter (grouped by letter)
                    // group custom filter by first letter and have a sub menu having item for each
                    // first letter and when clicked one menu item per custom filter
                    foreach (var subList in customFilters.GroupBy(x => x.Name.ToUpper()[0]))
                    {
                        // create main item for new letter (lets call it 'a')
                        MenuItem subMenu = new MenuItem();
                        subMenu.Header = subList.Key;

                        // default style is with Icon, for sub menus that don;t have an icon, we need to 
                        // set a empty one without icon.
                        if (itemsPanelTemplate != null)
                            menuItem.ItemsPanel = itemsPanelTemplate;

                        // Loop sub list and create menu item having its menu items
                        foreach (var item in subList)
                        {
                            MenuItem defaultMenu = CreateOneMenuWithValueMenus(valueMenu_Click, item, itemsPanelTemplate);
                            subMenu.Items.Add(defaultMenu);
                        }
                        menuItem.Items.Add(subMenu);
                    }
                }
            }

        }

        /// <summary>
        /// Gets the menu item panel template without icon from the application resources.
        /// </summary>
        /// <returns>ItemsPanelTemplate or null if not found.</returns>
        private static ItemsPanelTemplate GetMenutItemTemplate()
        {
            ItemsPanelTemplate template = null;
            // The first merged dictionary that holds the key wins. The result is null when no
            // dictionary holds it, and callers then keep the default panel.
            foreach (ResourceDictionary dictionary in Application.Current.Resources.MergedDictionaries)
            {
                if (dictionary.Contains("MenuItemPanelTemplateWithoutIcon"))
                {
                    template = dictionary["MenuItemPanelTemplateWithoutIcon"] as ItemsPanelTemplate;
                    break;
                }
            }
            return template;
        }

        /// <summary>
        /// Creates one menu with value menus.
        /// </summary>
        /// <param name="valueMenu_Click">The value menu_ click.</param>
        /// <param name="item">The item.</param>
        /// <param name="itemsPanelTemplateWithoutIcon">The items panel template without icon.</param>
        /// <returns>MenuItem.</returns>
        private static MenuItem CreateOneMenuWithValueMenus(Action<object, RoutedEventArgs> valueMenu_Click, Filter item, ItemsPanelTemplate itemsPanelTemplateWithoutIcon)
        {
            // CUSTOM FILTER MENUS

            // Create One Filter Menu header
            MenuItem defaultMenu = new MenuItem();
            defaultMenu.Header = item.Name;
            defaultMenu.ToolTip = item.ID;

            // default style is with Icon, for value menus that don;t have an icon, we need to 
            // set a empty one without icon.
            if (itemsPanelTemplateWithoutIcon != null)
                defaultMenu.ItemsPanel = itemsPanelTemplateWithoutIcon;


            // set a custom fitler image
            BitmapImage bi = new BitmapImage();
            // BitmapImage.UriSource must be in a BeginInit/EndInit block.
            bi.BeginInit();
            bi.UriSource = new Uri(@"\Images\Custom_Filter_16.png", UriKind.RelativeOrAbsolute);
            bi.EndInit();
            Image image = new Image();

            // Set source.
            image.Source = bi;
            defaultMenu.Icon = image;

            // CREATE SUB MENUS For FILTER VALUES
            for (int i = 1; i <= item.CustomFilterProperties.NumberOfValues; i++)
            {
                MenuItem value01SubMenu = new MenuItem();
                
                // Each value gets a Tag that carries the filter ID, the name and that
                // value's default.
                if (i == 1)
                {
                    value01SubMenu.Tag = new CustomFilterDefaultInfo
                    {
                        FilterID = item.ID,
                        FilterName = item.Name,
                        FilterDefault = item.CustomFilterProperties.GetDefaultValue(1)
                    };
                }
                else
                {
                    value01SubMenu.Tag = new CustomFilterDefaultInfo
                    {
                        FilterID = item.ID,
                        FilterName = item.Name,
                        FilterDefault = item.CustomFilterProperties.GetDefaultValue(i)
                    };
                }


                value01SubMenu.Header = string.Format("Value{0:D2}", i);
                value01SubMenu.Click += new RoutedEventHandler(valueMenu_Click);

                defaultMenu.Items.Add(value01SubMenu);
            }
            return defaultMenu;
        }

        /// <summary>
        /// Builds the image slider row properties menu.
        /// </summary>
        /// <param name="menuItem">The menu item.</param>
        /// <param name="valueMenu_Click">The on value menu clicked.</param>
        /// <param name="viewModel">The view model.</param>
        public static void BuildImageSliderRowPropertiesMenu(MenuItem menuItem, Action<object, RoutedEventArgs> valueMenu_Click, BaseViewModel viewModel)
        {
            if (menuItem != null && viewModel != null)
            {
                var columnList = new List<string>() {
                    "Caption",
                    "Description",
                    "Store",
                    "CreatedBy",
                    "CreatedDate",
                    "ImageId",
                    "SourceType"
                };

                // Create one menu item per column
                foreach (var item in columnList)
                {
                    MenuItem columnMenu = new MenuItem();
                    columnMenu.Header = item;

                    columnMenu.Click += new RoutedEventHandler(valueMenu_Click);
                    menuItem.Items.Add(columnMenu);
                }
            }

        }

        /// <summary>
        /// Valuemenu s the click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void ValueMenu_Click(object sender, RoutedEventArgs e)
        {
            QueryBuilderViewModel viewModel = DataContext as QueryBuilderViewModel;
            if (viewModel == null)
                return;

            MenuItem senderItem = sender as MenuItem;
            if (senderItem == null)
                return;

            // insert in the query
            string newExpression = this.txtExpression.Text;
            int locationInstert = this.txtExpression.SelectionStart;

            string value, filterName, filterDefault, filterID, customFilterExpression;

            ParseMenuItem(senderItem, out filterID, out filterName, out filterDefault, out value, out customFilterExpression);

            newExpression = newExpression.Insert(locationInstert, customFilterExpression);
            viewModel.SelectedElementExpression = newExpression;
            // The view model is given the filter's default as well, so that it can be recorded
            // with the inserted placeholder.
            viewModel.AddCustomFilterDefaultIfNeeded(filterID, filterName, filterDefault, value, customFilterExpression);


            // When the filter has no default, only a warning is shown. The placeholder has already
            // been inserted.
            if (string.IsNullOrWhiteSpace(filterDefault))
                new UserInfoDialog("This Hybrid Filter does not have a default value. The query may not run.", "HybridFilter default"
                    , UserDialogTypes.UserWarning, UserInfoDialogButton.OK);

        }

        /// <summary>
        /// Parses the menu item and returns values.
        /// </summary>
        /// <param name="menuItem">The menu item.</param>
        /// <param name="filterID">The filter ID.</param>
        /// <param name="filterName">Name of the filter.</param>
        /// <param name="filterDefault">The filter default value.</param>
        /// <param name="value">The value.</param>
        /// <param name="customFilterExpression">The custom filter expression.</param>
        public static void ParseMenuItem(MenuItem menuItem, out string filterID, out string filterName, out string filterDefault, out string value, out string customFilterExpression)
        {
            // This strips "Value" from the header. "Value02" becomes "02", and the expression
            // becomes "<<CUSTOM_FILTER_VALUE02: FilterName>>". The header format in
            // CreateOneMenuWithValueMenus and this expression have to stay in step.
            value = (menuItem.Header as string).Replace("Value", "");

            // This expects the Tag to be a CustomFilterDefaultInfo, as set in
            // CreateOneMenuWithValueMenus.
            filterID = (menuItem.Tag as CustomFilterDefaultInfo).FilterID;
            filterName = (menuItem.Tag as CustomFilterDefaultInfo).FilterName;
            filterDefault = (menuItem.Tag as CustomFilterDefaultInfo).FilterDefault;

            customFilterExpression = string.Format("<<CUSTOM_FILTER_VALUE{0}: {1}>>", value, filterName);
        }

        /// <summary>
        /// Handles the Checked event of the CheckBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            QueryBuilderViewModel viewModel = DataContext as QueryBuilderViewModel;
            if (viewModel == null)
                return;
            // The selected element is expected to be a QueryDefinitionBaseElement. Its hierarchy
            // decides which filter elements are checked or unchecked.
            viewModel.CheckOrUncheckAllFilterElementsForHierarchy((viewModel.SelectedElement as QueryDefinitionBaseElement).Hierarchy, true);
        }
        

        /// <summary>
        /// Handles the Unchecked event of the CheckBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            QueryBuilderViewModel viewModel = DataContext as QueryBuilderViewModel;
            if (viewModel == null)
                return;
            viewModel.CheckOrUncheckAllFilterElementsForHierarchy((viewModel.SelectedElement as QueryDefinitionBaseElement).Hierarchy, false);
        }

        /// <summary>
        /// Suppresses the context menu for read-only system elements.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.ContextMenuEventArgs"/> instance containing the event data.</param>
        private void txtExpression_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            QueryBuilderViewModel viewModel = DataContext as QueryBuilderViewModel;
            if (viewModel == null)
                return;

            // Marking the event handled suppresses the context menu, so read-only system elements
            // get no insert or replace actions.
            if (viewModel.IsSystemElementAndReadOnly)
                e.Handled = true;

        }
        #endregion

        /// <summary>
        /// TextBlock_s the preview mouse down.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void TextBlock_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            QueryBuilderViewModel viewModel = DataContext as QueryBuilderViewModel;
            if (viewModel == null)
                return;

            EnterTextWindow dialog = new EnterTextWindow("Enter a new name for the object", "New object name:");
            if (dialog.ShowDialog() == false)
                return;

            // A cancelled or empty entry leaves the element's names untouched.
            if (string.IsNullOrEmpty(dialog.EnteredText))
                return;

            QueryDefinitionBaseElement element = viewModel.SelectedElement as QueryDefinitionBaseElement;
            if (element == null)
                return;

            // UniqueName, Caption and Name are all set to the same entered text. The change notice
            // is then hidden.
            element.UniqueName = dialog.EnteredText;
            element.Caption = dialog.EnteredText;
            element.Name = dialog.EnteredText;

            this.tbExpressionChanged.Visibility = Visibility.Hidden;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            QueryDefinitionBaseElement definitionElement = null;
            QueryBuilderViewModel viewModel = DataContext as QueryBuilderViewModel;
            if ((viewModel != null) && (viewModel.SelectedElement is QueryDefinitionBaseElement))
            {
                definitionElement = viewModel.SelectedElement as QueryDefinitionBaseElement;

                App app = Application.Current as App;

                ColumnTypeSelectorWindow dialog = new ColumnTypeSelectorWindow(columnTypes, columnTypesToFormatStringMapping, columnTypesToDescriptionMapping, columnTypesToCategoryMapping, definitionElement.ColumnType);
                dialog.Owner = app.MainShell;
                // The column type changes only when the dialog returns true. A null or false
                // result leaves it as it was.
                if (dialog.ShowDialog().GetValueOrDefault())
                    definitionElement.ColumnType = dialog.ColumnType;
            }
        }

        
        private void Button_DocType_Click(object sender, RoutedEventArgs e)
        {
            QueryDefinitionBaseElement definitionElement = null;
            QueryBuilderViewModel viewModel = DataContext as QueryBuilderViewModel;
            if ((viewModel != null) && (viewModel.SelectedElement is QueryDefinitionBaseElement))
            {
                definitionElement = viewModel.SelectedElement as QueryDefinitionBaseElement;

                App app = Application.Current as App;

                var dialog = new LannoRio.Pellalix.Designer.CommonControls.DocTypeSelectorWindow(DocTypes, docTypesToDescriptionMapping, docTypesToCategoryMapping, definitionElement.DocTypeId, definitionElement.UniqueName);
                dialog.Owner = app.MainShell;
                // The doc type ID changes only when the dialog returns true.
                if (dialog.ShowDialog().GetValueOrDefault())
                    definitionElement.DocTypeId = dialog.DocTypeId;
            }
        }

        private void imgAdmin_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            UIServices.SetBusyState();
            (Application.Current as App).MainShell.DoOpenAdministration();
            (Application.Current as App).MainShell.SelectGlobalSettings();

        }

        private void imgRefresh_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            UIServices.SetBusyState();
            this.SetColumnTypesCombo();
            
        }

        private void imgAdminDocType_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            UIServices.SetBusyState();
            (Application.Current as App).MainShell.DoOpenAdministration();
            (Application.Current as App).MainShell.SelectGlobalSettings();
        }

        private void imgRefreshDocType_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.SetDocTypesCombo();
        }

        private void imgColumnTypeUsage_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            new LannoRio.Pellalix.Designer.UserControls.ColumnTypeUsageWindow(cboColumnType.SelectedItem as string) { Owner = Window.GetWindow(this) }.Show();
        }

        private void imgDocTypeUsage_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            new LannoRio.Pellalix.Designer.UserControls.DocTypeUsageWindow(cboDocType.SelectedValue as string) { Owner = Window.GetWindow(this) }.Show();
        }

        private void imgInsertTranslation_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The combo is rebuilt only when Translate reports that it changed something.
            if (CalculatedMemberPropertyControl.Translate(cboDocType))
                this.SetDocTypesCombo();
        }

        private void cboDocType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            HandleCreateNew(sender, e);
        }

        private void HandleCreateNew(object sender, SelectionChangedEventArgs e)
        {
            // Ignore selection changes raised while the combo box is being refreshed
            if (isUpdatingComboBoxWithNew)
                return;

            // The prompt opens only when the user moves from a real doc type (ID other than "-1")
            // onto the "-1" entry. A programmatic change that has no previous item or several
            // added items is ignored.
            bool isDocTypeValid = e.AddedItems.Count == 1 && e.AddedItems[0] is DocTypeSimple
                && (e.AddedItems[0] as DocTypeSimple).ID == "-1";

            if (isDocTypeValid && e.RemovedItems.Count == 1 && e.RemovedItems[0] is DocTypeSimple && (e.RemovedItems[0] as DocTypeSimple).ID != "-1")
            {
                EnterTextWindow textWindow = new EnterTextWindow("New Doc Type", "Name of new Doc Type:");
                if (textWindow.ShowDialog().GetValueOrDefault())
                {
                    string input = textWindow.EnteredText.Trim();
                    if (!String.IsNullOrWhiteSpace(input))
                    {
                        // Names are compared exactly and case-sensitively against
                        // MainShell.DocTypes. On a duplicate, the previous selection is put back
                        // so the "-1" entry does not stay selected.
                        if ((Application.Current as App).MainShell.DocTypes.Any(x => x.Name == input))
                        {
                            new UserInfoDialog("Doc type already exists", UserDialogTypes.UserError);
                            (sender as ComboBox).SelectedItem = e.RemovedItems[0];
                            return;
                        }

                        // Save the doc type
                        DocType newDocType = CalculatedMemberPropertyControl.SaveNewDocType(input);
                        // SetDocTypesCombo replaces the DocTypes collection, which raises
                        // SelectionChanged on this combo. The flag must be set before that call
                        // and cleared after it, or this handler runs again in the middle of the
                        // rebuild.
                        isUpdatingComboBoxWithNew = true;
                        SetDocTypesCombo();
                        isUpdatingComboBoxWithNew = false;
                        (sender as ComboBox).SelectedItem = DocTypes.SingleOrDefault(x => x.ID == newDocType.ID);
                        return;
                    }
                }
                (sender as ComboBox).SelectedItem = e.RemovedItems[0];
            }
        }

        /// <summary>
        /// Holds the custom filter information attached to a value menu item.
        /// </summary>
        public class CustomFilterDefaultInfo
        {
            public string FilterID { get; set; }

            public string FilterName { get; set; }

            public string FilterDefault { get; set; }
        }
    }
}
