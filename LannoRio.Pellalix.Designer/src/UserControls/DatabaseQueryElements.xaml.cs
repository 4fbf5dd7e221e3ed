/*
 * Shows a header icon that depends on the kind of query structure element bound as this control's
 * data context. When the data context changes, the handler casts the new value to that element
 * type and picks a relative image resource for the parameters, where, order-by or group-by
 * sections. It assigns that image to the header. The properties section, types with no case, and
 * values of any other type leave the current image unchanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;


namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for DatabaseQueryElements.xaml
    /// </summary>
    public partial class DatabaseQueryElements : UserControl
    {
        public DatabaseQueryElements()
        {
            
            InitializeComponent();
            // Subscribed after InitializeComponent, so imgHeader already exists whenever the
            // handler runs.
            this.DataContextChanged += DatabaseQueryElements_DataContextChanged;
        }

        private void DatabaseQueryElements_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Modules.QueryBuilder.DatabaseQueryStructureElement? model = e.NewValue as Modules.QueryBuilder.DatabaseQueryStructureElement;
            // A cleared data context or one of another type gives null here, so the header keeps
            // its image.
            if (model == null)
            {
                return;
            }
            BitmapImage? imageSource = null; 
            switch (model.Type)
            {
                case Modules.QueryBuilder.DatabaseQueryStructureElement.DatabaseQueryStructureType.PROPERTIES:
                    // Returns before the assignment, so the header keeps whatever image it already
                    // shows.
                    return;
                case Modules.QueryBuilder.DatabaseQueryStructureElement.DatabaseQueryStructureType.PARAMETERS:
                    imageSource = new BitmapImage(new Uri(@"\Images\Parameter_32.png", UriKind.Relative));
                    break;
                case Modules.QueryBuilder.DatabaseQueryStructureElement.DatabaseQueryStructureType.WHERE:
                    imageSource = new BitmapImage(new Uri(@"\Images\QueryProperties.png", UriKind.Relative));
                    break;
                case Modules.QueryBuilder.DatabaseQueryStructureElement.DatabaseQueryStructureType.ORDERBY:
                    imageSource = new BitmapImage(new Uri(@"\Images\OrderBy_32.png", UriKind.Relative));
                    break;
                case Modules.QueryBuilder.DatabaseQueryStructureElement.DatabaseQueryStructureType.GROUPBY:
                    imageSource = new BitmapImage(new Uri(@"\Images\GroupBy_32.png", UriKind.Relative));
                    break;

            }
            // Types without a matching case leave imageSource null, so the previous icon is not
            // replaced.
            if (imageSource != null)
            {
                imgHeader.Source = imageSource;
            }
        }
    }
}
