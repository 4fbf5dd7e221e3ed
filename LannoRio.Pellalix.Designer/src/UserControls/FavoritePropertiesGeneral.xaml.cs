/*
 * Loads the general favorite panel and fills cbVizualizationType with the values of
 * FavoriteVisualizationType.
 */
using System.Windows;
using System.Windows.Controls;
using Serilog;
using Pellalix.Common.Utilities;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters.FavoritePresenter;

namespace LannoRio.Pellalix.Designer.UserControls;

public partial class FavoritePropertiesGeneral
{
    public FavoritePropertiesGeneral()
    {
        InitializeComponent();
        cbVizualizationType.ItemsSource = Utilities.EnumToList<FavoriteVisualizationType>();
    }
}
