/*
 * Holds one translation: a language identifier, its text and a default text, each raising
 * PropertyChanged only when its value actually changes, so listeners are not notified of
 * assignments that change nothing.
 */
namespace LannoRio.Pellalix.Engine.General
{
    using System.ComponentModel;


    public class TranslationText : INotifyPropertyChanged
    {
        /// <summary>
        /// Fields start empty rather than null, so each getter returns an empty string before any
        /// assignment.
        /// </summary>
        string languageID = string.Empty;
        string _text = string.Empty;
        string textDefault = string.Empty;

        public TranslationText()
        {
        }


        public string LanguageID
        {
            get { return languageID; }
            set
            {
                // String inequality compares by value, ordinally; assigning "en" and then "en"
                // again raises only one event.
                if (this.languageID != value)
                {
                    this.languageID = value;
                    RaisePropertyChanged("LanguageID");
                }
            }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                if (this._text != value)
                {
                    this._text = value;
                    RaisePropertyChanged("Text");
                }
            }
        }

        public string TextDefault
        {
            get { return textDefault; }
            set
            {
                if (this.textDefault != value)
                {
                    this.textDefault = value;
                    RaisePropertyChanged("TextDefault");
                }
            }
        }


        /// <summary>
        /// Shallow copy; strings are immutable, so assigning new text to the copy leaves the
        /// original's values unchanged. The copy starts without the original's subscribers.
        /// </summary>
        public object Clone()
        {
            TranslationText copy = (TranslationText)this.MemberwiseClone();
            // MemberwiseClone copies the event's delegate field, so without this reset, edits to
            // the copy would notify the original's listeners.
            copy.PropertyChanged = null;
            return copy;
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                // The string literal passed by each setter must match its property name exactly
                // for listeners that filter by name.
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

    }
}
