/*
 * Dialog listing every DatePicker descriptor; after it closes, the caller checks DialogResult for
 * OK or Cancel and reads SelectedMembers for the picks.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace LannoRio.Pellalix.Designer.Common
{
    /// <summary>
    /// Interaction logic for DatePickerMemberHelperWindow.xaml
    /// </summary>
    public partial class DatePickerMemberHelperWindow : Window
    {
        #region Constructors
        public DatePickerMemberHelperWindow()
        {
            InitializeComponent();

            // Members builds a fresh list on each read, so this window holds its own descriptor
            // instances.
            lvMembers.ItemsSource = DatePickerMemberHelper.Members;
        }
        #endregion
        #region EventHandlers
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;

            Close();
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;

            Close();
        }
        #endregion
        #region Properties
        /// <summary>
        /// Copies the current selection into a new list, empty when nothing is selected; each item
        /// casts to DatePickerMember because the bound source holds only those.
        /// </summary>
        public List<DatePickerMember> SelectedMembers
        {
            get
            {
                List<DatePickerMember> returnValue = new List<DatePickerMember>();

                foreach (DatePickerMember member in lvMembers.SelectedItems)
                {
                    returnValue.Add(member);
                }

                return returnValue;
            }
        }
        #endregion
    }
}
