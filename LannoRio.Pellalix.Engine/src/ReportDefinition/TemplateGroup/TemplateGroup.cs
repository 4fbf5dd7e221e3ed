/*
 * Represents a template group, made of a root element node, the framework build number it was
 * saved with and an optional image, each raising a change notification when set. It also works out
 * warnings that exist only at runtime, by comparing LastSaved against LastUsed and the stored
 * build number against LocalFrameworkBuildNumber. Setting either of those two re-raises HasWarning
 * and Warning so that bound views recompute. Validate requires a name, and
 * InitializeNewTemplateGroup fills in placeholder values for a new group.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Xml.Serialization;
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight;
using Pellalix.Common;
using LannoRio.Pellalix.Engine.ElementDependencies;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.General;
using Pellalix.Common.Collections;

namespace LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup
{
    public class TemplateGroup : VersionControlElement, IPellalixBaseElement
    {
        #region Private Fields
        private PellalixElementNode _root;
        private string _frameworkBuildNumber;
        private string _lastUsed;
        private string _localFrameworkBuildNumber;
        private ReportGraphic _Image;
        #endregion Private Fields

        #region Public Properties

        #region Template Group

        #region Root

        public PellalixElementNode Root
        {
            get { return _root; }
            set
            {
                // Notifies only when the assigned node differs, so assigning the same root again
                // raises nothing.
                if (value != _root)
                {
                    _root = value;
                    RaisePropertyChanged("Root");
                }
            }
        }
        #endregion Root

        #region Version

        [XmlElement("Version")]
        public string Version 
        {
            get
            {
                // Always reports the version of the running entry assembly. The setter discards
                // its input, so a version read from XML is dropped, and each save writes the
                // current application's version.
                return System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();
            }
            set{ }
        }

        #endregion Version

        #region FrameworkBuildNumber
        /// <summary>
        /// Written as an XML attribute rather than a child element. Its format is expected to be a
        /// parseable date part, then a last dot, then an integer release number, which
        /// IsNewerFrameworkBuildNumber relies on.
        /// </summary>
        [XmlAttribute("FrameworkBuildNumber")]
        public string FrameworkBuildNumber
        {
            get
            {
                return _frameworkBuildNumber;
            }
            set
            {
                if (_frameworkBuildNumber != value)
                {
                    _frameworkBuildNumber = value;
                    RaisePropertyChanged("FrameworkBuildNumber");
                }
            }
        }
        #endregion FrameworkBuildNumber

        #endregion Template Group

        #region General
        /// <summary>
        /// Holds arbitrary runtime data and is left out of all three serializers.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public object Tag { get; set; }
        #endregion General 

        #endregion Public Properties

        #region Pellalix Base Element Members

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public int UpdateOrder
        {
            get
            {
                return 1000;
            }
        }

        /// <summary>
        /// Only XML ignores this computed member. It has no JSON or BSON ignore attribute, unlike
        /// the other computed members here.
        /// </summary>
        [XmlIgnore]
        public PellalixEntityType EntityType
        {
            get
            {
                return PellalixEntityType.TemplateGroup;
            }
        }

        #endregion Pellalix Base Element Members

        #region TemplateGroup Warning

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public string LastUsed
        {
            get
            {
                return _lastUsed;
            }
            set
            {
                // HasWarning and Warning derive from this value through IsNewer, so they are
                // re-raised along with it.
                if (_lastUsed != value)
                {
                    _lastUsed = value;
                    RaisePropertyChanged("LastUsed");
                    RaisePropertyChanged("HasWarning");
                    RaisePropertyChanged("Warning");
                }
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool IsNewer
        {
            get
            {
                DateTime lastSaved, lastUsed;

                // Both strings are parsed with DateTime.TryParse under the current culture. If
                // either is missing or unparseable, no warning is given.
                if (DateTime.TryParse(LastSaved, out lastSaved) && DateTime.TryParse(LastUsed, out lastUsed))
                {
                    return (lastSaved > lastUsed);
                }

                return false;
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public string LocalFrameworkBuildNumber
        {
            get
            {
                return _localFrameworkBuildNumber;
            }
            set
            {
                // Feeds IsNewerFrameworkBuildNumber, so the two derived warning properties are
                // re-raised as well.
                if (_localFrameworkBuildNumber != value)
                {
                    _localFrameworkBuildNumber = value;
                    RaisePropertyChanged("LocalFrameworkBuildNumber");
                    RaisePropertyChanged("HasWarning");
                    RaisePropertyChanged("Warning");
                }
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool IsNewerFrameworkBuildNumber
        {
            get
            {
                try
                {
                    // Without both numbers there is nothing to compare.
                    if (FrameworkBuildNumber == null || LocalFrameworkBuildNumber == null) return false;

                    // Everything before the last dot is treated as a date. A value with no dot
                    // makes LastIndexOf return -1, so Substring throws, and the catch below turns
                    // that into false.
                    string templateBuildNumberDate = FrameworkBuildNumber.Substring(0, FrameworkBuildNumber.LastIndexOf('.'));
                    string localBuildNumberDate = LocalFrameworkBuildNumber.Substring(0, LocalFrameworkBuildNumber.LastIndexOf('.'));

                    DateTime templateBuildNumberDateTime, localBuildNumberDateTime;
                    
                    if (DateTime.TryParse(templateBuildNumberDate, out templateBuildNumberDateTime) && DateTime.TryParse(localBuildNumberDate, out localBuildNumberDateTime))
                    {

                        // A later template date wins outright. An earlier or equal date falls
                        // through to the release check.
                        if (templateBuildNumberDateTime > localBuildNumberDateTime)
                        {
                            return true;
                        }
                        else
                        {
                            //check what comes after the last dot since these are the minor release numbers
                            string templateBuildNumberRelease = FrameworkBuildNumber.Substring(FrameworkBuildNumber.LastIndexOf('.') + 1, FrameworkBuildNumber.Length - (FrameworkBuildNumber.LastIndexOf('.') + 1));
                            string localBuildNumberRelease = LocalFrameworkBuildNumber.Substring(LocalFrameworkBuildNumber.LastIndexOf('.') + 1, LocalFrameworkBuildNumber.Length - (LocalFrameworkBuildNumber.LastIndexOf('.') + 1));

                            int templateBuildNumberReleaseDecimal, localBuildNumberReleaseDecimal;

                            if (int.TryParse(templateBuildNumberRelease, out templateBuildNumberReleaseDecimal) && int.TryParse(localBuildNumberRelease, out localBuildNumberReleaseDecimal))
                            {
                                // A higher release counts only when the dates are equal. With
                                // equal dates and releases of 7 against 3 this returns true, 3
                                // against 7 returns false, and 3 against 3 returns false, because
                                // equal is not newer.
                                if (templateBuildNumberDateTime == localBuildNumberDateTime && templateBuildNumberReleaseDecimal > localBuildNumberReleaseDecimal)
                                {
                                    return true;
                                }
                            }

                        }
                    }


                }
                catch (Exception)
                {
                    // Any parsing failure is treated as "not newer", so the getter never throws to
                    // a binding.
                    return false;
                }

                return false;
            }
        }
        
        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public bool HasWarning
        {
            get
            {
                return IsNewer || IsNewerFrameworkBuildNumber;
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public string Warning
        {
            get
            {
                // Returns an empty string when neither check fires. A line break is inserted only
                // when both messages apply.
                StringBuilder sb = new StringBuilder();

                if (IsNewer)
                {
                    sb.Append(@"This Template Group has been updated since you last used it!");
                }
                if (IsNewerFrameworkBuildNumber)
                {
                    if (sb.Length > 0)
                    {
                        sb.AppendLine();
                    }
                    sb.Append(@"This Template Group has been updated in a Framework build number which is later than the local build number!");
                

                }

                return sb.ToString();
            }
        }
        #endregion TemplateGroup Warning

        #region Image related properties

        [XmlElement("Image")]
        public ReportGraphic Image
        {
            get
            {
                return _Image;
            }
            set
            {
                // The image is compared by reference, so notifications and a new subscription
                // happen only for a different object. Only a non-null image gets the handler.
                if (_Image != value)
                {
                    _Image = value;
                    RaisePropertyChanged("Image");
                    RaisePropertyChanged("UseImage");

                    if (_Image != null)
                    {
                        _Image.PropertyChanged += new PropertyChangedEventHandler(_Image_PropertyChanged);
                    }
                }
            }
        }


        private void _Image_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to Img and ImgName are ignored. Any other image property change re-raises
            // Image, so listeners bound to Image see the edit.
            if (e.PropertyName == "Img" || e.PropertyName == "ImgName")
            {
                return;
            }
            else
            {
                RaisePropertyChanged("Image");
            }
        }
        #endregion Image related properties 

        #region TemplateGroup Validation
        public bool Validate()
        {
            // Name, like ValidationMessage, is not declared here. On failure the message is left
            // for the caller to show, and nothing else is checked.
            if (string.IsNullOrEmpty(Name))
            {
                ValidationMessage =  "Please provide a name for the Template Group before saving it.";
                return false;
            }

            return true;
        }
        #endregion TemplateGroup Validation

        #region Methods
        public void InitializeNewTemplateGroup()
        {
            // Placeholder caption and name for a group that has not been saved, with IsNew set so
            // it can be told apart from a loaded group.
            Caption = @"<<New TemplateGroup>>";
            Name = @"<<New TemplateGroup>>";
            IsNew = true;
        }
        #endregion Methods 
    }
}
