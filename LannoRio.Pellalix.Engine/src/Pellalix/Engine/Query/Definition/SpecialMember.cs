/*
 * Holds the descriptive text and the editable definition of one calculated member, and reports
 * every change through INotifyPropertyChanged so a bound view can refresh. Each setter stores the
 * value and raises PropertyChanged only when the new value differs, so assigning the same value
 * twice notifies once. Content, IsIncluded and OriginalContent together drive the derived
 * HasContent and IsDirty. Their setters also raise change notices for those derived names, because
 * the derived properties have no setters of their own.
 */
using System;
using System.ComponentModel;

namespace Pellalix.Engine.Query.Definition {
    /// <summary>
    /// A calculated member to include in queries or pivot tables
    /// some specials members are intrinsic to SSAS others are defined in the application
    /// https://docs.microsoft.com/en-us/sql/analysis-services/multidimensional-models/mdx/mdx-cube-special-members
    /// </summary>
    public class SpecialMember:INotifyPropertyChanged {

        private SpecialMembers id;
        public SpecialMembers Id {
            get { return id; }
            set {
                // The same compare-then-notify pattern repeats in every setter below, so an
                // unchanged assignment raises nothing.
                if (id != value) {
                    id = value;
                    RaisePropertyChanged("Id");
                }
            }
        }




        private string uniqueName;
        public string UniqueName {
            get { return uniqueName; }
            set {
                if (uniqueName != value) {
                    uniqueName = value;
                    RaisePropertyChanged("UniqueName");
                }
            }
        }




        private string friendlyName;
        public string FriendlyName {
            get { return friendlyName; }
            set {
                if (friendlyName != value) {
                    friendlyName = value;
                    RaisePropertyChanged("FriendlyName");
                }
            }
        }



        private string whatItDoes;
        public string WhatItDoes {
            get { return whatItDoes; }
            set {
                if (whatItDoes != value) {
                    whatItDoes = value;
                    RaisePropertyChanged("WhatItDoes");
                }
            }
        }


        private string description;
        public string Description {
            get { return description; }
            set {
                if (description != value) {
                    description = value;
                    RaisePropertyChanged("Description");
                }
            }
        }


        private string usage;
        public string Usage {
            get { return usage; }
            set {
                if (usage != value) {
                    usage = value;
                    RaisePropertyChanged("Usage");
                }
            }
        }

        private string exampleCode;

        public string ExampleCode {
            get { return exampleCode; }
            set {
                if (exampleCode != value) {
                    exampleCode = value;
                    RaisePropertyChanged("ExampleCode");
                }
            }
        }

        private string exampleCodeDax;

        public string ExampleCodeDax {
            get { return exampleCodeDax; }
            set {
                if (exampleCodeDax != value) {
                    exampleCodeDax = value;
                    RaisePropertyChanged("ExampleCodeDax");
                }
            }
        }


        private SpecialMemberType specialMemberType;

        public SpecialMemberType SpecialMemberType {
            get { return specialMemberType; }
            set {
                if (specialMemberType != value) {
                    specialMemberType = value;
                    RaisePropertyChanged("SpecialMemberType");
                }
            }
        }

        private bool obsolete;
        public bool Obsolete {
            get { return obsolete; }
            set {
                if (obsolete != value) {
                    obsolete = value;
                    RaisePropertyChanged("Obsolete");
                }
            }
        }




        /// <summary>
        /// Derived from Content: null, empty or whitespace-only text counts as no content, so "  "
        /// gives false.
        /// </summary>
        public bool HasContent {
            get {
                return !String.IsNullOrWhiteSpace(Content);
            }
        }

        private bool isIncluded;
        public bool IsIncluded {
            get { return isIncluded; }
            set {
                if (isIncluded != value) {
                    isIncluded = value;
                    RaisePropertyChanged("IsIncluded");
                    // IsDirty reads isIncluded, so listeners bound to it are told to re-read as
                    // well.
                    RaisePropertyChanged("IsDirty");
                }
            }
        }


        private string content;
        public string Content {
            get { return content; }
            set {
                if (content != value) {
                    content = value;
                    RaisePropertyChanged("Content");
                    // HasContent and IsDirty are computed from Content, and IsIncluded is
                    // announced too, so views bound to any of these names refresh together after
                    // one edit.
                    RaisePropertyChanged("HasContent");
                    RaisePropertyChanged("IsIncluded");
                    RaisePropertyChanged("IsDirty");
                }
            }
        }

        private string originalContent;
        public string OriginalContent {
            get { return originalContent; }
            set {
                if (originalContent != value) {
                    originalContent = value;
                    RaisePropertyChanged("OriginalContent");
                    // OriginalContent is the baseline IsDirty compares Content against, so
                    // changing it can flip IsDirty without Content changing.
                    RaisePropertyChanged("IsDirty");
                }
            }
        }

        public bool IsDirty {
            get {
                // Dirty when inclusion disagrees with having content, for example Content "X" with
                // IsIncluded false, or blank Content with IsIncluded true.
                bool dirty = HasContent != isIncluded;
                if (!dirty) {
                    // Only reached when inclusion matches; then any text difference counts under
                    // plain string equality, so Content null against OriginalContent "" is dirty
                    // although neither shows text.
                    dirty = Content != OriginalContent;

                }

                return dirty;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string propertyName) {
            // Without subscribers the event is null, so this check avoids a
            // NullReferenceException.
            if (this.PropertyChanged != null) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
