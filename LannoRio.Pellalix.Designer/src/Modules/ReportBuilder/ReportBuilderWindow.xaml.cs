/*
 * Code-behind for a report builder window. Ctrl+S and Ctrl+W are bound to two routed commands that
 * save the shell's selected pane or close the window. The Save and Execute buttons reach the same
 * save and the data context's query. Resizing the toolbar shows or hides its overflow parts.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LannoRio.Pellalix.Designer.Modules.ReportBuilder
{
    /// <summary>
    /// Interaction logic for ReportBuilderWindow.xaml
    /// </summary>
    public partial class ReportBuilderWindow : Window
    {

        public RoutedCommand SaveCommand = new RoutedCommand();
        public RoutedCommand CloseCommand = new RoutedCommand();

        public ReportBuilderWindow()
        {
            InitializeComponent();
            // The gesture on the command lets the key press raise it within the window, and the
            // binding on the next line routes it to the handler; without that binding Ctrl+S would
            // do nothing here.
            this.SaveCommand.InputGestures.Add(new KeyGesture(Key.S, System.Windows.Input.ModifierKeys.Control));
            this.CommandBindings.Add(new CommandBinding(this.SaveCommand, this.SaveCommandExecuted));
            this.CloseCommand.InputGestures.Add(new KeyGesture(Key.W, System.Windows.Input.ModifierKeys.Control));
            this.CommandBindings.Add(new CommandBinding(this.CloseCommand, this.CloseCommandExecuted));
        }

        /// <summary>
        /// Saves whatever pane the main shell has selected, which need not be this window's
        /// content; the cast expects the running application to be App.
        /// </summary>
        private void SaveCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            (Application.Current as App).MainShell.SaveSelectedPane();
        }

        private void CloseCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Same save path as the Ctrl+S command.
        /// </summary>
        private void SaveButton_Click(Object sender, RoutedEventArgs e)
        {
            (Application.Current as App).MainShell.SaveSelectedPane();
        }

        private void ExecuteButton_Click(Object sender, RoutedEventArgs e)
        {
            this.DoExecute();
        }

        /// <summary>
        /// Public so callers other than the Execute button can trigger the same query run.
        /// </summary>
        public void DoExecute()
        {
            // Does nothing unless the DataContext is a TileTemplateBuilderViewModel that
            // references a report definition; its query runs on that report's builder, and the
            // result is copied back into the tile view model.
            LannoRio.Pellalix.Designer.Modules.TileTemplateBuilder.TileTemplateBuilderViewModel vm = this.DataContext as LannoRio.Pellalix.Designer.Modules.TileTemplateBuilder.TileTemplateBuilderViewModel;
            if (vm != null)
            {
                vm.DoExecuteQuery();
            }
        }

        private void ToolBar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ToolBar toolBar = sender as ToolBar;

            // OverflowGrid and MainPanelBorder are looked up by name in the ToolBar's template;
            // FindName yields null when the template lacks them, and each null is skipped.
            FrameworkElement toolBarOverflowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
            if (toolBarOverflowGrid != null)
            {
                toolBarOverflowGrid.Visibility = toolBar.HasOverflowItems ? Visibility.Visible : Visibility.Collapsed;
            }

            FrameworkElement mainPanelBorder = toolBar.Template.FindName("MainPanelBorder", toolBar) as FrameworkElement;
            if (mainPanelBorder != null)
            {
                // The border gets a right margin of 11 only while items overflow and no margin
                // otherwise, so the layout follows the overflow state on every resize.
                Thickness countThickness = new Thickness(0, 0, 11, 0);
                mainPanelBorder.Margin = toolBar.HasOverflowItems ? countThickness : new Thickness(0);
            }
        }
    }
}
