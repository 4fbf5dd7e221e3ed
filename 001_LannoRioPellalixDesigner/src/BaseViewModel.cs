using GalaSoft.MvvmLight;
using LannoRio.Pellalix.Engine.Providers.Database;
using Pellalix.Common;

namespace LannoRio.Pellalix.Designer
{
    /// <summary>
    /// Base of the designer's view models: the provider the view model works against, the element it
    /// edits and the enabled state of its pane. Cleanup and RaisePropertyChanged come from MvvmLight.
    /// </summary>
    public class BaseViewModel : ViewModelBase
    {
        private bool _isEnabled = true;
        private object _content;

        public FrameworkDbProvider FrameworkDbProvider { get; set; }

        /// <summary>
        /// The ID of the edited element; null in view models that edit no element.
        /// </summary>
        public virtual string ID { get; set; }

        /// <summary>
        /// The edited element; null in view models that edit no element.
        /// </summary>
        public virtual IPellalixBaseElement PellalixBaseElement
        {
            get { return null; }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    RaisePropertyChanged("IsEnabled");
                }
            }
        }

        /// <summary>
        /// The object the pane shows.
        /// </summary>
        public object Content
        {
            get { return _content; }
            set
            {
                if (_content != value)
                {
                    _content = value;
                    RaisePropertyChanged("Content");
                }
            }
        }
    }
}
