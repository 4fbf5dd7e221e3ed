using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Providers.Database;
using Pellalix.Common;
using System.Collections.Generic;
using System.Text;
using System.Windows;

namespace LannoRio.Pellalix.Designer.Modules.Administration
{
    /// <summary>
    /// Interaction logic for SqlScriptWindow.xaml: shows the SQL script that writes the given
    /// elements into another framework database, to be selected, copied and run there. The custom system
    /// colours, palettes and palette colours make the administration script; an element adds its
    /// save script.
    /// </summary>
    public partial class SqlScriptWindow : Window
    {
        public SqlScriptWindow(List<SystemColor> systemColors, List<Palette> palettes, IPellalixBaseElement element, List<PaletteColor> paletteColors)
        {
            InitializeComponent();

            string userName = (Application.Current as App).MainShell.CurrentProvider.UserName;
            StringBuilder script = new StringBuilder();
            if (systemColors != null || palettes != null || paletteColors != null)
            {
                script.AppendLine(SQLStatements.GetScriptForAdmin(systemColors ?? new List<SystemColor>(), palettes ?? new List<Palette>(), paletteColors ?? new List<PaletteColor>(), userName));
            }
            if (element != null)
            {
                script.AppendLine(SQLStatements.GetSaveScript(element, element.EntityType, element.Folder, userName));
            }
            tbScript.Text = script.ToString();
        }
    }
}
