/*
 * Declares a WPF user control that loads its XAML layout and then subscribes to changes of its own
 * DataContext.
 */
using System.Windows.Controls;

#nullable disable

namespace LannoRio.Pellalix.Designer.UserControls;

public partial class QueryParametersProperties : UserControl
{
    public QueryParametersProperties()
    {
        this.InitializeComponent();

        // This fires each time the DataContext is set directly or inherited anew from a parent
        // element.
        this.DataContextChanged += QueryParametersProperties_DataContextChanged;
    }

    private void QueryParametersProperties_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
    {
    }
}
