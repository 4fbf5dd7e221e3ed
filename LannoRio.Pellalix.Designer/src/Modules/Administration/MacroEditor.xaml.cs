using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace LannoRio.Pellalix.Designer.Modules.Administration
{
    /// <summary>
    /// Interaction logic for MacroEditor.xaml: edits one macro of an HTML template in place. OK is
    /// refused while the ID is empty, invalid or used by another macro of the template.
    /// </summary>
    public partial class MacroEditor : Window
    {
        private readonly HtmlTemplateMacro _macro;
        private readonly IEnumerable<HtmlTemplateMacro> _macros;
        private readonly bool _editExisting;

        /// <param name="macro">The macro to edit.</param>
        /// <param name="macros">The macros of the template, whose IDs the macro may not take.</param>
        /// <param name="editExisting">True when the macro is one of macros already, false for a new one.</param>
        public MacroEditor(HtmlTemplateMacro macro, IEnumerable<HtmlTemplateMacro> macros, bool editExisting)
        {
            InitializeComponent();

            _macro = macro;
            _macros = macros;
            _editExisting = editExisting;

            // The value types whose parts HtmlTemplateMacro parses.
            cboValueType.ItemsSource = new List<string> { "FontSize", "CssSize", "Colors", "Shadow" };
            this.DataContext = macro;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(_macro.ID) || _macro.HasErrors)
            {
                new UserInfoDialog("Enter a valid ID for the macro.", "Macro", UserDialogTypes.UserExclamation);
                return;
            }

            if (_macros != null && _macros.Any(x => x.ID == _macro.ID && !(_editExisting && ReferenceEquals(x, _macro))))
            {
                new UserInfoDialog("The template has a macro with the ID '" + _macro.ID + "' already.", "Macro", UserDialogTypes.UserExclamation);
                return;
            }

            this.DialogResult = true;
        }
    }
}
