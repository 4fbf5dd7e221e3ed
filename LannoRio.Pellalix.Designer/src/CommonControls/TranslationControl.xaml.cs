using System.Windows;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.CommonControls
{
    /// <summary>
    /// Interaction logic for TranslationControl.xaml. A text box for a caption that may hold
    /// translation keys ([[…]]); Text binds two-way by default.
    /// </summary>
    public partial class TranslationControl : UserControl
    {
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TranslationControl),
                                                                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public TranslationControl()
        {
            InitializeComponent();
        }
    }
}
