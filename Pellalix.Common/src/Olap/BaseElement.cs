/*
 * Holds the naming and placement data shared by cube-related elements (caption, name, expression,
 * unique name, dimension, hierarchy, cube, database and connection) and raises PropertyChanged
 * through RaisePropertyChanged whenever one of these field-backed properties actually changes. The
 * UniqueName setter also records the previous value before notifying. The plain auto-properties,
 * such as position, sort order and validation text, raise no notification at all. Caption, Name,
 * Expression, ImageKey, Validate and Clone are virtual, so derived classes can override them.
 */
using System;
using System.ComponentModel;

namespace Pellalix.Common.Olap
{
    /// <summary>
    /// Base of the query definition, query state and schema elements: the names that place an
    /// element in a cube, its connection, and change notification.
    /// </summary>
    [Serializable]
    public class BaseElement : INotifyPropertyChanged
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public BaseElement()
        {
        }

        #region Private

        /// <summary>
        /// Each string starts as string.Empty, so a fresh element reads as empty rather than null
        /// and a first assignment of "" raises nothing; null can still be assigned and is stored.
        /// </summary>
        private string _caption = string.Empty;
        private string _name = string.Empty;
        private string _expression = string.Empty;
        private string _imageKey = string.Empty;
        private string _uniqueName = string.Empty;
        private string _dimension = string.Empty;
        private string _hierarchy = string.Empty;
        private string _cubeName = string.Empty;
        private string _databaseName = string.Empty;
        private QueryConnection _queryConnection;

        #endregion

        #region Properties

        public virtual string Caption
        {
            get { return _caption; }
            set
            {
                // Each setter raises PropertyChanged only when the value differs, so assigning the
                // same caption twice notifies once; string != compares contents, not references.
                if (_caption != value)
                {
                    _caption = value;
                    RaisePropertyChanged("Caption");
                }
            }
        }

        public virtual string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        public virtual string Expression
        {
            get { return _expression; }
            set
            {
                if (_expression != value)
                {
                    _expression = value;
                    RaisePropertyChanged("Expression");
                }
            }
        }

        public virtual string ImageKey
        {
            get { return _imageKey; }
            set
            {
                if (_imageKey != value)
                {
                    _imageKey = value;
                    RaisePropertyChanged("ImageKey");
                }
            }
        }

        /// <summary>
        /// The previous unique name is kept in UniqueNameOld before the change is raised, so
        /// handlers of a rename can replace the old name in their expressions.
        /// </summary>
        public string UniqueName
        {
            get { return _uniqueName; }
            set
            {
                if (_uniqueName != value)
                {
                    // Changing "[A].[X]" to "[A].[Y]" stores "[A].[X]" here before handlers run;
                    // the very first assignment stores "", and assigning an equal value leaves
                    // UniqueNameOld untouched.
                    UniqueNameOld = _uniqueName;
                    _uniqueName = value;
                    RaisePropertyChanged("UniqueName");
                }
            }
        }

        public string Dimension
        {
            get { return _dimension; }
            set
            {
                if (_dimension != value)
                {
                    _dimension = value;
                    RaisePropertyChanged("Dimension");
                }
            }
        }

        public string Hierarchy
        {
            get { return _hierarchy; }
            set
            {
                if (_hierarchy != value)
                {
                    _hierarchy = value;
                    RaisePropertyChanged("Hierarchy");
                }
            }
        }

        public string CubeName
        {
            get { return _cubeName; }
            set
            {
                if (_cubeName != value)
                {
                    _cubeName = value;
                    RaisePropertyChanged("CubeName");
                }
            }
        }

        public string DatabaseName
        {
            get { return _databaseName; }
            set
            {
                if (_databaseName != value)
                {
                    _databaseName = value;
                    RaisePropertyChanged("DatabaseName");
                }
            }
        }

        public QueryConnection QueryConnection
        {
            get { return _queryConnection; }
            set
            {
                // Unlike the string setters, this comparison uses the QueryConnection type's own
                // equality, which is reference equality unless that type defines ==.
                if (_queryConnection != value)
                {
                    _queryConnection = value;
                    RaisePropertyChanged("QueryConnection");
                }
            }
        }

        /// <summary>
        /// The unique name before the last change of UniqueName.
        /// </summary>
        public string UniqueNameOld { get; set; }

        /// <summary>
        /// The position the element is to take in its axis; a negative value means append.
        /// </summary>
        public int NewPosition { get; set; } = -1;

        public PellalixEntityType EntityTypeOtherThanQueryMember { get; set; }

        /// <summary>
        /// The element's place among its siblings.
        /// </summary>
        public int SortOrder { get; set; }

        public string ValidationMessage { get; set; }

        public SubCubeBehavior SubCubeBehavior { get; set; }

        public string DaxName { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Virtual so that a derived element can add checks; the base accepts every element and
        /// leaves ValidationMessage untouched.
        /// </summary>
        public virtual bool Validate()
        {
            return true;
        }

        /// <summary>
        /// A shallow copy made with MemberwiseClone.
        /// </summary>
        public virtual object Clone()
        {
            // Fields are copied as they are: the clone shares the same QueryConnection object, and
            // the PropertyChanged backing delegate is copied too, so the clone starts with the
            // original's subscribers.
            return this.MemberwiseClone();
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            // The null check skips raising when there are no subscribers, since invoking a null
            // delegate would throw NullReferenceException.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
