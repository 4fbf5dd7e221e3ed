/*
 * Code-behind for the generic general panel; it only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Pellalix.Common.Utilities;

namespace LannoRio.Pellalix.Designer.UserControls
{
    public partial class GenericPropertiesGeneral
    {
        public GenericPropertiesGeneral()
        {
            InitializeComponent();
        }
    }
}
