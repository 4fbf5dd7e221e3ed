/*
 * Holds one mobile menu entry as a bindable object: caption, description, URL, report container,
 * menu type and visibility, icon, view name and parameters, view type, sort order and a default
 * flag. Each setter writes its backing field and then raises PropertyChanged with the property's
 * name. It does this only when the new value differs from the stored one, so repeated equal
 * assignments notify nobody. Clone makes a shallow copy that carries over every field, including
 * the event's current subscribers.
 */
using System;
using System.ComponentModel;

namespace Pellalix.Common.Models
{
    public class MobileMenuModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Caption, Icon and the three view fields start as empty strings, while Description, Url,
        /// ReportContainer, MenuType and MenuVisibility start as null, so reading those on a fresh
        /// instance can return null.
        /// </summary>
        private string _caption = string.Empty;
        private string _description;
        private string _url;
        private string _reportContainer;
        private string _menuType;
        private string _menuVisibility;
        private string _icon = string.Empty;
        private string _viewName = string.Empty;
        private string _viewParameter = string.Empty;
        private string _viewParameters = string.Empty;
        private int _sortOrder;
        private bool _isDefault;
        /// <summary>
        /// New entries default to PellalixWebView until a view type is assigned.
        /// </summary>
        private ViewTypeEnum _viewType = ViewTypeEnum.PellalixWebView;
        public string Caption
        {
            get
            {
                return _caption;
            }

            set
            {
                // Strings compare by value here, so assigning an equal caption raises nothing;
                // null and empty count as different, so setting an empty string over null does
                // notify.
                if (value != _caption)
                {
                    _caption = value;
                    RaisePropertyChanged("Caption");
                }
            }
        }
        public string Description
        {
            get
            {
                return _description;
            }

            set
            {
                if (value != _description)
                {
                    _description = value;
                    RaisePropertyChanged("Description");
                }
            }
        }
        public string Icon
        {
            get
            {
                return _icon;
            }

            set
            {
                if (value != _icon)
                {
                    _icon = value;
                    RaisePropertyChanged("Icon");
                }
            }
        }

        public string Url
        {
            get
            {
                return _url;
            }

            set
            {
                if (value != _url)
                {
                    _url = value;
                    RaisePropertyChanged("Url");
                }
            }
        }
        public string ReportContainer
        {
            get
            {
                return _reportContainer;
            }

            set
            {
                if (value != _reportContainer)
                {
                    _reportContainer = value;
                    RaisePropertyChanged("ReportContainer");
                }
            }
        }

        public string MenuType
        {
            get
            {
                return _menuType;
            }

            set
            {
                if (value != _menuType)
                {
                    _menuType = value;
                    RaisePropertyChanged("MenuType");
                }
            }
        }
        public string MenuVisibility
        {
            get
            {
                return _menuVisibility;
            }

            set
            {
                if (value != _menuVisibility)
                {
                    _menuVisibility = value;
                    RaisePropertyChanged("MenuVisibility");
                }
            }
        }
        /// <summary>
        /// Starts at 0, so assigning 0 to a fresh instance raises no change.
        /// </summary>
        public int SortOrder
        {
            get
            {
                return _sortOrder;
            }

            set
            {
                if (value != _sortOrder)
                {
                    _sortOrder = value;
                    RaisePropertyChanged("SortOrder");
                }
            }
        }
        /// <summary>
        /// Starts as false, so on a fresh instance only setting true notifies.
        /// </summary>
        public bool IsDefault
        {
            get
            {
                return _isDefault;
            }

            set
            {
                if (value != _isDefault)
                {
                    _isDefault = value;
                    RaisePropertyChanged("IsDefault");
                }
            }
        }
        public string ViewName
        {
            get
            {
                return _viewName;
            }

            set
            {
                if (value != _viewName)
                {
                    _viewName = value;
                    RaisePropertyChanged("ViewName");
                }
            }
        }
        /// <summary>
        /// Has its own field, separate from the obsolete ViewParameter; writing one leaves the
        /// other unchanged.
        /// </summary>
        public string ViewParameters
        {
            get
            {
                return _viewParameters;
            }

            set
            {
                if (value != _viewParameters)
                {
                    _viewParameters = value;
                    RaisePropertyChanged("ViewParameters");
                }
            }
        }

        /// <summary>
        /// Marked Obsolete, so code that reads or writes it gets a compiler warning, yet it still
        /// stores and notifies like the other properties.
        /// </summary>
        [Obsolete]
        public string ViewParameter
        {
            get {
                return _viewParameter;
            }
            set
            {
                if (value != _viewParameter)
                {
                    _viewParameter = value;
                    RaisePropertyChanged("ViewParameter");
                }
            }
        }
        public ViewTypeEnum ViewType
        {
            get
            {
                return _viewType;
            }

            set
            {
                // Enum values compare by their underlying value, so reassigning PellalixWebView to
                // a fresh instance raises nothing.
                if (value != _viewType)
                {
                    _viewType = value;
                    RaisePropertyChanged("ViewType");
                }
            }
        }
        /// <summary>
        /// The name passed in must match the property's name exactly, since listeners use it to
        /// tell what changed; the null check makes a change with no subscribers a no-op.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public MobileMenuModel Clone()
        {
            // MemberwiseClone returns the same runtime type, so the cast yields the copy; strings
            // are immutable, so later sets on either object leave the other alone, but the copy
            // keeps the original's PropertyChanged subscribers, who then hear changes from both.
            return this.MemberwiseClone() as MobileMenuModel;
        }
    }

}
