using LannoRio.Pellalix.Engine.Query.Definition;
using System.Windows;
using SpecialMember = Pellalix.Engine.Query.Definition.SpecialMember;
using SpecialMembersHelper = Pellalix.Engine.Query.Definition.SpecialMembersHelper;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder.UserControls
{
    /// <summary>
    /// Interaction logic for SpecialCalculatedMemberWindow.xaml
    /// Describes a special calculated member: the one the query element in the DataContext stands
    /// for, or, with ShowComboBox, the one chosen from the list of all special members.
    /// </summary>
    public partial class SpecialCalculatedMemberWindow : Window
    {
        public static readonly DependencyProperty SpecialMemberProperty = DependencyProperty.Register(
            nameof(SpecialMember), typeof(SpecialMember), typeof(SpecialCalculatedMemberWindow), new PropertyMetadata(null));

        public SpecialCalculatedMemberWindow()
        {
            InitializeComponent();
            cboSpecialMembers.ItemsSource = SpecialMembersHelper.SpecialMembersIncludingSupportActive;
        }

        public SpecialMember SpecialMember
        {
            get { return (SpecialMember)GetValue(SpecialMemberProperty); }
            set { SetValue(SpecialMemberProperty, value); }
        }

        /// <summary>
        /// Shows the list of special members to choose from.
        /// </summary>
        public bool ShowComboBox
        {
            get { return cboSpecialMembers.Visibility == Visibility.Visible; }
            set { cboSpecialMembers.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        private void me_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            QueryDefinitionBaseElement element = e.NewValue as QueryDefinitionBaseElement;
            if (element != null && !string.IsNullOrEmpty(element.UniqueName))
            {
                SpecialMember = SpecialMembersHelper.GetSpecialMemberForUniqueName(element.UniqueName);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
