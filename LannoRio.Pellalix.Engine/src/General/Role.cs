/*
 * Holds a role's id, type, description and two flags as properties that report their own changes.
 * Every setter stores the value and raises PropertyChanged with its own property name only when
 * the new value differs from the stored one, so reassigning the same value sends nothing.
 */
using System.ComponentModel;

namespace LannoRio.Pellalix.Engine.General
{
    public class Role : INotifyPropertyChanged
    {
        private string _roleId;
        public string RoleId { get { return _roleId; } set { if (_roleId != value) { _roleId = value; RaisePropertyChanged("RoleId"); } } }

        private bool _systemRole;
        public bool SystemRole { get { return _systemRole; } set { if (_systemRole != value) { _systemRole = value; RaisePropertyChanged("SystemRole"); } } }

        private string _description;
        public string Description { get { return _description; } set { if (_description != value) { _description = value; RaisePropertyChanged("Description"); } } }
        
        private string _roleType;
        public string RoleType { get { return _roleType; } set { if (_roleType != value) { _roleType = value; RaisePropertyChanged("RoleType"); } } }

        /// <summary>
        /// The flag goes through the same notify path as the other properties, so listeners see it
        /// both when it is set and when it is cleared.
        /// </summary>
        private bool _isDirty;
        /// <summary>
        /// Set by the designer while the role's authorization data has unsaved changes.
        /// </summary>
        public bool IsDirty { get { return _isDirty; } set { if (_isDirty != value) { _isDirty = value; RaisePropertyChanged("IsDirty"); } } }

        /// <summary>
        /// This method is protected, so only this class and its subclasses can raise notifications;
        /// the null check makes it a no-op while nothing is subscribed.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
