/*
 * A modal window that hosts a SpecialMembersControl and passes its constructor arguments through
 * to it. OK copies the control's selection into SelectedSpecialMember and closes with DialogResult
 * true; Cancel closes with false and leaves SelectedSpecialMember unchanged. A double-click inside
 * the control closes this window by its own path.
 */
using Pellalix.Engine.Query.Definition;
using System.Windows;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder.UserControls
{
    /// <summary>
    /// Interaction logic for SpecialMembersWindow.xaml
    /// </summary>
    public partial class SpecialMembersWindow : Window
    {
        public static readonly DependencyProperty SelectedSpecialMemberProperty = DependencyProperty.Register(
            nameof(SelectedSpecialMember), typeof(global::Pellalix.Engine.Query.Definition.SpecialMember), typeof(SpecialMembersWindow), new PropertyMetadata(null));        

        public global::Pellalix.Engine.Query.Definition.SpecialMember SelectedSpecialMember
        {
            get { return (global::Pellalix.Engine.Query.Definition.SpecialMember)GetValue(SelectedSpecialMemberProperty); }
            set { SetValue(SelectedSpecialMemberProperty, value); }
        }

        public SpecialMembersWindow(bool specialMembersForSupportMode, bool sqlQueryMode = false, 
            Engine.Query.Definition.QueryDefinition queryDefinition = null)
        {
            InitializeComponent();
            // Setting support mode to true here triggers the control's callback, which swaps in
            // the support list. QueryDefinition is assigned before any selection can happen.
            this.specControl.SpecialMembersForSupportMode = specialMembersForSupportMode;
            this.specControl.SqlQueryMode = sqlQueryMode;
            this.specControl.QueryDefinition = queryDefinition;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // May be null when nothing is selected, yet the window still closes with DialogResult
            // true.
            this.SelectedSpecialMember = this.specControl.SelectedSpecialMember;
            this.DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }

    
}
