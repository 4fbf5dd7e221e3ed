using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using Pellalix.Common.Utilities;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Stretch = LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities.Stretch;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// The graphic that is its DataContext: where the picture comes from (an image of the
    /// framework, a URL, a Font Awesome icon …), its size and stretch. The statics pick the source
    /// of an image or an icon for other editors too.
    /// </summary>
    public partial class ReportGraphicProperties : UserControl
    {
        public ReportGraphicProperties()
        {
            InitializeComponent();
            cboSourceType.ItemsSource = Utilities.EnumToList<GraphicSourceType>();
            cboStretch.ItemsSource = Utilities.EnumToList<Stretch>();
        }

        /// <summary>
        /// Lets the user pick one of the framework's images; its ID, or null when none was picked.
        /// </summary>
        public static string DoOpenImageFromDB()
        {
            App app = Application.Current as App;
            ListBox lbImages = new ListBox { DisplayMemberPath = "Caption", ItemsSource = app.MainShell.CurrentProvider.GetImages().OrderBy(x => x.Caption).ToList() };
            Button btnOk = new Button { Content = "OK", IsDefault = true, Margin = new Thickness(3), MinWidth = 75, HorizontalAlignment = HorizontalAlignment.Right };
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(btnOk, Dock.Bottom);
            panel.Children.Add(btnOk);
            panel.Children.Add(lbImages);
            Window window = new Window { Title = "Select an image", Content = panel, Height = 500, Width = 400, Owner = app.MainShell, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            btnOk.Click += (sender, e) => window.DialogResult = lbImages.SelectedItem != null;
            lbImages.MouseDoubleClick += (sender, e) => window.DialogResult = lbImages.SelectedItem != null;

            if (window.ShowDialog() != true)
            {
                return null;
            }
            return (lbImages.SelectedItem as LannoRio.Pellalix.Engine.ReportDefinition.Image.Image).ID;
        }

        /// <summary>
        /// Asks for the HTML code of a Font Awesome icon (e.g. &lt;i class="fa fa-home"&gt;&lt;/i&gt;);
        /// the icon's class (e.g. "fa fa-home"), or null when none was given.
        /// </summary>
        public static string OpenImageFromFontAwesome()
        {
            EnterTextWindow window = new EnterTextWindow("Font Awesome icon", "The HTML code of the icon, e.g. <i class=\"fa fa-home\"></i>:")
            {
                Owner = (Application.Current as App).MainShell
            };
            if (window.ShowDialog() != true || string.IsNullOrWhiteSpace(window.EnteredText))
            {
                return null;
            }
            string code = window.EnteredText.Trim();
            int start = code.IndexOf("fa");
            int end = code.IndexOf("\"", start < 0 ? 0 : start);
            if (code.StartsWith("<i class=\"") && start >= 0 && end > start)
            {
                return code.Substring(start, end - start);
            }
            return code;
        }

        /// <summary>
        /// Picks the source after the source type: an image of the framework or a Font Awesome
        /// icon. Other types are typed in.
        /// </summary>
        private void btnOpenSource_Click(object sender, RoutedEventArgs e)
        {
            ReportGraphic graphic = DataContext as ReportGraphic;
            if (graphic == null)
            {
                return;
            }
            string source = null;
            if (graphic.SourceType == GraphicSourceType.Database)
            {
                source = DoOpenImageFromDB();
            }
            else if (graphic.SourceType == GraphicSourceType.FontAwesome)
            {
                source = OpenImageFromFontAwesome();
            }
            if (source != null)
            {
                graphic.Source = source;
            }
        }
    }
}
