/*
 * A UserControl that lists special members sorted by FriendlyName, taken from either the support
 * list or the standard list depending on SpecialMembersForSupportMode. The constructor fills the
 * list once, and the mode callback refills it whenever the mode changes. When a member is
 * selected, the DocType member's example code is rebuilt from QueryDefinition. A double-click
 * selects the clicked member and closes the hosting SpecialMembersWindow with DialogResult true.
 */
using System.Windows;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Pellalix.Engine.Query.Definition;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder.UserControls
{
    /// <summary>
    /// Interaction logic for SpecialMembersControl.xaml
    /// </summary>
    public partial class SpecialMembersControl : UserControl
    {
        /// <summary>
        /// The callback fires only when the value actually changes, so setting false on a fresh
        /// control does nothing; this is why the constructor fills the list as well.
        /// </summary>
        public static readonly DependencyProperty SpecialMembersForSupportModeProperty = DependencyProperty.Register(
            nameof(SpecialMembersForSupportMode), typeof(bool), typeof(SpecialMembersControl), new PropertyMetadata(false, new PropertyChangedCallback(propertyChangedCallback)));

        private static void propertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SpecialMembersControl _this = d as SpecialMembersControl;
            if (_this == null)
                return;

            if (_this.SpecialMembersForSupportMode)
            {
                _this.lvSpecialMembers.ItemsSource = SpecialMembersHelper.SpecialMembersForSupportActive.OrderBy(x => x.FriendlyName);
            }
            else
            {
                _this.lvSpecialMembers.ItemsSource = SpecialMembersHelper.SpecialMembersActive.OrderBy(x => x.FriendlyName);
            }
        }

        public bool SpecialMembersForSupportMode
        {
            get { return (bool)GetValue(SpecialMembersForSupportModeProperty); }
            set { SetValue(SpecialMembersForSupportModeProperty, value); }
        }
        public static readonly DependencyProperty SqlQueryModeProperty = DependencyProperty.Register(
            nameof(SqlQueryMode), typeof(bool), typeof(SpecialMembersControl), new PropertyMetadata(false));

        public static readonly DependencyProperty QueryDefinitionProperty = DependencyProperty.Register(
           nameof(QueryDefinition), typeof(Engine.Query.Definition.QueryDefinition), typeof(SpecialMembersControl), new PropertyMetadata(null));

        public bool SqlQueryMode
        {
            get { return (bool)GetValue(SqlQueryModeProperty); }
            set { SetValue(SqlQueryModeProperty, value); }
        }

        public Engine.Query.Definition.QueryDefinition QueryDefinition
        {
            get { return (Engine.Query.Definition.QueryDefinition)GetValue(QueryDefinitionProperty); }
            set { SetValue(QueryDefinitionProperty, value); }
        }

        public static readonly DependencyProperty SelectedSpecialMemberProperty = DependencyProperty.Register(
            nameof(SelectedSpecialMember), typeof(global::Pellalix.Engine.Query.Definition.SpecialMember), typeof(SpecialMembersControl), 
            new PropertyMetadata(null, new PropertyChangedCallback(selectedSpecialMemberPropertyChangedCallback)));

        public global::Pellalix.Engine.Query.Definition.SpecialMember SelectedSpecialMember
        {
            get { return (global::Pellalix.Engine.Query.Definition.SpecialMember)GetValue(SelectedSpecialMemberProperty); }
            set { SetValue(SelectedSpecialMemberProperty, value); }
        }

        /// <summary>
        /// Runs on each selection change. A null selection is ignored.
        /// </summary>
        private static void selectedSpecialMemberPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SpecialMembersControl _this = d as SpecialMembersControl;
            if (_this == null || _this.SelectedSpecialMember == null)
                return;
            //
            // In case of DocTypes in Tiles special member the example code depends on the query definition.
            // 
            string exampleCode = _this.SelectedSpecialMember.ExampleCode;
            // QueryDefinition is read at selection time, so it must be set before the user selects
            // the DocType member. SpecialMembersWindow sets it in its constructor.
            if (_this.SelectedSpecialMember.Id.Equals(SpecialMembers.DocTypeId))
            {
                exampleCode = SpecialMembersHelper.GetExampleCodeForDocTypesInTiles(_this.QueryDefinition);
            }

            // Assigns the value on the selected item instance itself, so for members other than
            // DocType it only reassigns the value the item already had.
            _this.SelectedSpecialMember.ExampleCode = exampleCode;
        }

        public SpecialMembersControl()
        {
            InitializeComponent();
            // Normally still the default false here, so the standard list shows until a caller
            // turns support mode on and the callback swaps the list.
            if (this.SpecialMembersForSupportMode)
            {
                this.lvSpecialMembers.ItemsSource = SpecialMembersHelper.SpecialMembersForSupportActive.OrderBy(x => x.FriendlyName);
            } else
            {
                this.lvSpecialMembers.ItemsSource = SpecialMembersHelper.SpecialMembersActive.OrderBy(x => x.FriendlyName);
            }
        }

        protected void HandleDoubleClick(object sender, MouseButtonEventArgs e)
        {           
            // Expects the sender to be a ListViewItem whose Content is a SpecialMember, and the
            // control to be hosted in a SpecialMembersWindow; in any other host, parentWindow is
            // null.
            var param = ((sender as ListViewItem).Content as SpecialMember);
            //when double click, directly return the selected item
            SelectedSpecialMember = param;
            var parentWindow = Window.GetWindow(this) as SpecialMembersWindow;
            // Sets the window's result directly, doing the same work as the window's OK handler
            // without going through it.
            parentWindow.SelectedSpecialMember = SelectedSpecialMember;
            parentWindow.DialogResult = true;
            parentWindow.Close();
        }
    }
}
