using GalaSoft.MvvmLight;
using LannoRio.Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using Pellalix.Common;
using System;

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
        private string _dirtyReason = String.Empty;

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

        /// <summary>
        /// Why the designer changed the edited element rather than the user, e.g. after an element
        /// it refers to was deleted or replaced; empty when it did not. Giving a reason marks the
        /// element dirty, so the change is saved.
        /// </summary>
        public string DirtyReason
        {
            get { return _dirtyReason; }
            set
            {
                if (_dirtyReason != value)
                {
                    _dirtyReason = value;
                    if (!string.IsNullOrEmpty(_dirtyReason))
                    {
                        PellalixBaseElement.IsDirty = true;
                    }
                    RaisePropertyChanged("DirtyReason");
                }
            }
        }

        /// <summary>
        /// Called after a successful save, when the reason no longer applies.
        /// </summary>
        public void ResetDirtyReason()
        {
            DirtyReason = String.Empty;
        }

        /// <summary>
        /// True when the graphic shows the framework's image with this ID.
        /// </summary>
        protected static bool IsDatabaseImage(ReportGraphic graphic, string id)
        {
            return graphic != null && graphic.SourceType == GraphicSourceType.Database && graphic.Source == id;
        }
    }
}
