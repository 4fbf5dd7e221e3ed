/*
 * Fills the map style combo from the MapStyles enum and, on any mouse press over the layer usage
 * image, opens a separate window for the layer chosen in the layers combo.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using LannoRio.Pellalix.Engine.Result;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;

using Pellalix.Common.Utilities;

namespace LannoRio.Pellalix.Designer.UserControls
{
    public partial class MapPropertiesGeneral : UserControl
    {
        public MapPropertiesGeneral()
        {
            InitializeComponent();
            // Style options come straight from the MapStyles enum, so every member appears in the
            // list.
            this.cboMapStyles.ItemsSource = Utilities.EnumToList<MapStyles>();
        }

        private void imgMapPresenterLayerUsage_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Passes a null ID when no MapPresenterLayer is selected, and Show returns at once
            // without blocking this panel.
            new MapPresenterLayerUsageWindow((this.cboLayers.SelectedItem as MapPresenterLayer)?.ID) { Owner = Window.GetWindow(this) }.Show();
        }
    }
}
