using System.Windows;

namespace LannoRio.Pellalix.Designer.CommonControls
{
    /// <summary>
    /// Interaction logic for XMLDefinitionWindow.xaml. Shows a stored definition read-only, titled
    /// with its caption.
    /// </summary>
    public partial class XMLDefinitionWindow : Window
    {
        public XMLDefinitionWindow(string xmlContent)
        {
            InitializeComponent();
            XMLContent = xmlContent;
        }

        public string XMLContent
        {
            get { return this.tbXml.Text; }
            set { this.tbXml.Text = value; }
        }

        public string Caption
        {
            get { return this.Title; }
            set { this.Title = value; }
        }
    }
}
