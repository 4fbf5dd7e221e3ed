/*
 * Versioned email template holding a sort order, free-form metadata text and an HTML body. Each
 * setter calls RaisePropertyChanged with its property name only when the value differs. It answers
 * the IPellalixBaseElement members with fixed values, and Clone returns a shallow copy.
 */
using System;
using Pellalix.Common;

namespace LannoRio.Pellalix.Engine.General
{
    public class EmailTemplate : VersionControlElement, IPellalixBaseElement
    {
        #region Private member variables

        /// <summary>
        /// new Int16() is 0, so a new template starts with SortOrder 0 and empty strings for
        /// MetaData and Html.
        /// </summary>
        private Int16 sortOrder = new Int16();
        private string metaData = string.Empty;
        private String html = String.Empty;

        #endregion

        #region Constructors

        // For Xml Serialization
        public EmailTemplate()
        {
        }
        #endregion

        #region Public Properties

        public Int16 SortOrder
        {
            get { return sortOrder; }
            set
            {
                if (sortOrder != value)
                {
                    sortOrder = value;
                    this.RaisePropertyChanged("SortOrder");
                }
            }
        }

        public String MetaData
        {
            get { return metaData; }
            set
            {
                if (metaData != value)
                {
                    metaData = value;
                    this.RaisePropertyChanged("MetaData");
                }
            }
        }

        public String Html
        {
            get { return html; }
            set
            {
                if (html != value)
                {
                    html = value;
                    this.RaisePropertyChanged("Html");
                }
            }
        }
        #endregion

        #region IPellalixBaseElement Members

        /// <summary>
        /// Fixed value 100, shared with ColumnType and DocType.
        /// </summary>
        public int UpdateOrder
        {
            get { return 100; }
        }

        public PellalixEntityType EntityType
        {
            get { return PellalixEntityType.Query; }
        }

        /// <summary>
        /// Always returns true, because no field is checked.
        /// </summary>
        public bool Validate()
        {
            return true;
        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// MemberwiseClone copies fields shallowly. The copy shares the same string instances, and
        /// it also shares any reference-typed fields inherited from VersionControlElement, so
        /// mutable objects held there belong to both original and copy.
        /// </summary>
        public Object Clone()
        {
            EmailTemplate newEmailTemplate = this.MemberwiseClone() as EmailTemplate;

            // Return null if the memberwise cloning did not go well
            if (newEmailTemplate == null)
                return null;

            return newEmailTemplate;
        }

        #endregion
    }
}
