/*
 * Code-behind for the image slider extension panel; its constructor only loads the XAML, and no
 * other members are declared here.
 */
using Telerik.Windows.Controls;
using LannoRio.Pellalix.Engine.ReportDefinition;
using System.Windows;
using System.Windows.Controls;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;

namespace LannoRio.Pellalix.Designer.UserControls;

public partial class ImageSliderPropertiesExtensions
{
    public ImageSliderPropertiesExtensions()
    {
        InitializeComponent();
    }
}
