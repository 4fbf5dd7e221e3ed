using System.Windows.Controls;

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
    }
}
