/*
 * Model a translatable text that holds one TranslationText per language, plus helpers that wrap,
 * flatten and group translations. A Translation needs its Languages set before Translations is
 * first read when no collection has been assigned, because the lazy getter seeds one empty text
 * per language. Changes to the collection, or to any text wired through the getter, setter or
 * AddTranslationText, set IsDirty and raise change notifications. MyDeserialize builds a
 * Translation from XML. TranslationWrapper exposes a Translation as Text, Type and Category and
 * copies text between its properties and a chosen language.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Pellalix.Common;
using Pellalix.Common.Configuration;
using Pellalix.Common.Collections;
using Pellalix.Common.Logging;
using Pellalix.Common.Utilities;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;


namespace LannoRio.Pellalix.Engine.General
{
    /// <summary>
    /// TranslationType property
    /// "DOC" represents HTML controls where the translation is kept in the Name property.
    /// "CMD" represents Menu items and Commands (ICommand) both MenuItem and CommandAction
    /// "CUSTOM" represents Custom Translations added by administrators
    /// </summary>
    public class Translation : VersionControlElement, IPellalixBaseElement, INotifyPropertyChanged
    {
        /// <summary>
        /// One logger per instance, created in both constructors. SetTranslationText logs unknown
        /// languages through it.
        /// </summary>
        private ILogger<Translation> log;

        #region Ctor

        /// <summary>
        /// Leaves Languages null, so the caller must set Languages or assign Translations before
        /// anything reads Translations or Description.
        /// </summary>
        public Translation()
            : base()
        {
            log = Logging.LoggerFactory.CreateLogger<Translation>();
        }

        /// <summary>
        /// Stores the language list as given. Translations is not built here but on its first read.
        /// </summary>
        public Translation(string textID, List<PellalixLanguage> languages)
            : base()
        {
            ID = textID;
            Languages = languages;
            log = Logging.LoggerFactory.CreateLogger<Translation>();
        }

        #endregion

        #region Public Properties


        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public PellalixEntityType EntityType => PellalixEntityType.Translation;


        public List<PellalixLanguage> Languages { get; set; }


        ObservableCollectionEx<TranslationText> _translations;
        /// <summary>
        /// The first read seeds one empty TranslationText per language: languages "en" and "fr"
        /// give two entries with LanguageID "en" and "fr" and empty Text. Each seeded text is
        /// subscribed to t_PropertyChanged, so editing it sets IsDirty.
        /// </summary>
        public ObservableCollectionEx<TranslationText> Translations
        {
            get
            {
                if (_translations == null)
                {
                    _translations = new ObservableCollectionEx<TranslationText>();
                    _translations.CollectionChanged += new NotifyCollectionChangedEventHandler(_translations_CollectionChanged);
                    _translations.PropertyChanged += new PropertyChangedEventHandler(Translation_PropertyChanged);
                    foreach (PellalixLanguage lang in Languages)
                    {
                        TranslationText tt = new TranslationText() { LanguageID = lang.LanguageID, Text = string.Empty };
                        tt.PropertyChanged += new PropertyChangedEventHandler(t_PropertyChanged);
                        _translations.Add(tt);
                    }
                }
                return _translations;
            }
            // A new collection gets the same handlers on itself and on each text already in it.
            // The loop reads Translations, which by now returns the newly stored collection.
            set
            {
                if (_translations != value)
                {
                    _translations = value;
                    _translations.CollectionChanged += new NotifyCollectionChangedEventHandler(_translations_CollectionChanged);
                    _translations.PropertyChanged += new PropertyChangedEventHandler(Translation_PropertyChanged);
                    foreach (TranslationText tt in Translations)
                    {
                        tt.PropertyChanged += new PropertyChangedEventHandler(t_PropertyChanged);
                    }
                    RaisePropertyChanged(@"Translations");
                }
            }
        }

        /// <summary>
        /// A property change reported by the collection itself marks the translation dirty and
        /// re-announces Translations.
        /// </summary>
        private void Translation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IsDirty = true;
            RaisePropertyChanged(@"Translations");
        }

        private void _translations_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            IsDirty = true;
            RaisePropertyChanged(@"Translations");
        }

        /// <summary>
        /// A change on one TranslationText marks the translation dirty and raises Status rather
        /// than Translations.
        /// </summary>
        private void t_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IsDirty = true;
            RaisePropertyChanged(@"Status");
        }

        #endregion

        #region IPellalixBaseElement

        [XmlIgnore]
        [JsonIgnore]
        [BsonIgnore]
        public int UpdateOrder => 100;
        #endregion

        #region IDisplayNameAndDescription

        [XmlIgnore]
        public override string Caption
        {
            // The display name is the translation ID, and assignments are ignored.
            get { return this.ID; }
            set { return; }
        }

        [XmlIgnore]
        public override string Description
        {
            // Returns the text in the default language: with Languages "en" (IsDefault) and "fr",
            // and an "en" text of "Save", it gives "Save". It returns an empty string when no
            // language is default or no text has that LanguageID. Reading it requires Languages to
            // be set, and it may trigger the lazy seeding of Translations.
            get
            {
                PellalixLanguage defaultLanguage = Languages.Where(p => p.IsDefault).FirstOrDefault();
                if (defaultLanguage == null)
                    return string.Empty;

                TranslationText defaultText = Translations.Where(p => p.LanguageID == defaultLanguage.LanguageID).FirstOrDefault();
                if (defaultText == null)
                    return string.Empty;

                return defaultText.Text;
            }
            set { return; }
        }


        /// <summary>
        /// Starts as "CUSTOM" for new translations. MyDeserialize replaces it with an empty string
        /// when the XML has no TranslationType attribute.
        /// </summary>
        string _translationType = "CUSTOM";
        [XmlAttribute("TranslationType")]
        public string TranslationType
        {
            get { return _translationType; }
            set 
            {
                if(_translationType != value)
                {
                    _translationType = value;
                    RaisePropertyChanged("TranslationType");
                }
            }
        }

        /// <summary>
        /// Drops trailing whitespace only; for example, "DOC  " becomes "DOC".
        /// </summary>
        public string TranslationTypeTrimmed
        {
            get { return TranslationType.TrimEnd(); }
        }
        


        string _translationCategory;
        [XmlAttribute("TranslationCategory")]
        public string TranslationCategory
        {
            get { return _translationCategory; }
            set
            {
                if (_translationCategory != value)
                {
                    _translationCategory = value;
                    RaisePropertyChanged("TranslationCategory");
                }
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// Subscribes the text before adding it, so its later edits set IsDirty. A missing
        /// collection is created through the setter rather than the getter, because the getter
        /// would seed one blank entry per language and needs Languages. The Add then raises
        /// CollectionChanged, which sets IsDirty.
        /// </summary>
        public void AddTranslationText(TranslationText tt)
        {
            tt.PropertyChanged += new PropertyChangedEventHandler(t_PropertyChanged);
            // This writes to the field directly; an empty collection is created first when
            // Translations has never been read or assigned.
            if (_translations == null)
                Translations = new ObservableCollectionEx<TranslationText>();
            _translations.Add(tt);
        }

        /// <summary>
        /// Sets the text for a given language.
        /// </summary>
        /// <param name="languageID"></param>
        /// <param name="text"></param>
        /// <returns>"true" if successful, "false" if the language is not reported in the Traslation class.</returns>
        public bool SetTranslationText(string languageID, string text, string defaultText = null)
        {
            #region if Lang does not exist, log it, return false and don't import it.
            // Only the first text with a matching LanguageID is updated. For example, with texts
            // for "en" and "fr", a call for "de" logs an error and returns false without adding
            // anything.
            TranslationText tt = Translations.Where(p => p.LanguageID == languageID).FirstOrDefault();

            if (tt == null)
            {
                log.LogError("Could not add translation because languageID " + languageID + " does not exist in the Translation.");
                return false;
            }
            #endregion

            tt.Text = text;
            // A null defaultText keeps the current TextDefault, and any other value, empty
            // included, replaces it.
            if (defaultText != null)
            {
                tt.TextDefault = defaultText;
            }
            return true;
        }

        /// <summary>
        /// Always true, so no rules on Translation are enforced here.
        /// </summary>
        public bool Validate()
        {
            return true;
        }

        #endregion

        #region IVersionControlElement

        /// <summary>
        /// The shallow copy still shares Languages, the logger and the other reference fields with
        /// the original, and only the texts are copied. The clone's field starts out pointing at
        /// the original's collection, so assigning a new collection passes the setter's inequality
        /// check and wires handlers to the clone.
        /// </summary>
        public Object Clone()
        {
            Translation clonedTranslation = this.MemberwiseClone() as Translation;

            if (clonedTranslation != null)
            {
                // The clone gets its own collection, so a shallow copy does not share it. The
                // loop adds clones of the TranslationText objects.
                clonedTranslation.Translations = new ObservableCollectionEx<TranslationText>();

                // Reading this.Translations may first seed the original's own collection from its
                // Languages. Texts whose Clone is not a TranslationText are left out.
                foreach (TranslationText tt in this.Translations)
                {
                    if (tt.Clone() is TranslationText clonedText)
                        clonedTranslation.AddTranslationText(clonedText);
                }
                return clonedTranslation;
            }
            else
                return null;
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Reads a root element whose Translations child holds text elements with LanguageID and
        /// Text child elements, and whose Languages child holds elements that carry attributes. For
        /// example: &lt;Translation
        /// ID="x"&gt;&lt;Translations&gt;&lt;T&gt;&lt;LanguageID&gt;en&lt;/LanguageID&gt;&lt;Text&gt;Hi&lt;/Text&gt;&lt;/T&gt;&lt;/Translations&gt;&lt;Languages&gt;&lt;L
        /// LanguageID="en" IsDefault="true"/&gt;&lt;/Languages&gt;&lt;/Translation&gt;. Both
        /// Translations and Languages must exist, because the loops read their ChildNodes without a
        /// null check. Any missing LanguageID, Text or attribute becomes an empty string.
        /// </summary>
        public static Translation MyDeserialize(string xml)
        {

            //Get the Texts
            Translation t = new Translation();
            XmlDocument xmlToParse = new XmlDocument();
            xmlToParse.LoadXml(xml);
            XmlNode xmlTexts = xmlToParse.SelectSingleNode("*/Translations");
            var texts = new ObservableCollectionEx<TranslationText>();
            foreach (XmlNode text in xmlTexts.ChildNodes)
            {
                XmlNode xmlLanguageID = text.SelectSingleNode("LanguageID");
                XmlNode xmlText = text.SelectSingleNode("Text");

                var languageID = xmlLanguageID != null ? xmlLanguageID.InnerText : string.Empty;
                var textText = xmlText != null ? xmlText.InnerText : string.Empty;

                texts.Add(new TranslationText() { LanguageID = languageID, Text = textText });
            }

            //Get the languages
            XmlNode xmlLangs = xmlToParse.SelectSingleNode("*/Languages");
            var languages = new List<PellalixLanguage>();
            foreach (XmlNode lang in xmlLangs.ChildNodes)
            {
                XmlAttribute xmlLanguageID = lang.Attributes["LanguageID"];
                XmlAttribute xmlLanguageName = lang.Attributes["LanguageName"];
                XmlAttribute xmlIsEnabled = lang.Attributes["IsEnabled"];
                XmlAttribute xmlIsDefault = lang.Attributes["IsDefault"];
                XmlAttribute xmlLastSavedBy = lang.Attributes["LastSavedBy"];
                XmlAttribute xmlLastSaved = lang.Attributes["LastSaved"];

                var languageID = xmlLanguageID != null ? xmlLanguageID.InnerText : string.Empty;
                var LanguageName = xmlLanguageName != null ? xmlLanguageName.InnerText : string.Empty;

                // TryParse sets its out value to false on failure, so a missing or unparsable
                // IsEnabled or IsDefault gives false. Both "True" and "true" parse.
                bool isEnabled = false;
                bool.TryParse(xmlIsEnabled?.InnerText, out isEnabled);

                bool isDefault = false;
                bool.TryParse(xmlIsDefault?.InnerText, out isDefault);

                var LastSavedBy = xmlLastSavedBy != null ? xmlLastSavedBy.InnerText : string.Empty;
                var LastSaved = xmlLastSaved != null ? xmlLastSaved.InnerText : string.Empty;

                languages.Add(new PellalixLanguage() { LanguageID = languageID, LanguageName = LanguageName, IsEnabled = isEnabled, IsDefault = isDefault, LastSavedBy = LastSavedBy, LastSaved = LastSaved });
            }

            // Add the rest of the properties
            XmlAttribute xmlID = xmlToParse.DocumentElement.Attributes["ID"];
            XmlAttribute xmlCaption = xmlToParse.DocumentElement.Attributes["Caption"];
            XmlAttribute xmlName = xmlToParse.DocumentElement.Attributes["Name"];
            XmlAttribute xmlDescription = xmlToParse.DocumentElement.Attributes["Description"];
            XmlAttribute xmlOrder = xmlToParse.DocumentElement.Attributes["ImportOrder"];
            XmlAttribute xmlTranslationType = xmlToParse.DocumentElement.Attributes["TranslationType"];
            XmlAttribute xmlTranslationCategory = xmlToParse.DocumentElement.Attributes["TranslationCategory"];

            t.ID = xmlID != null ? xmlID.InnerText : string.Empty;
            // The Caption and Description setters discard their values, so these two attributes
            // have no effect, and Caption still reads back as ID.
            t.Caption = xmlCaption != null ? xmlCaption.InnerText : string.Empty;
            t.Name = xmlName != null ? xmlName.InnerText : string.Empty;
            t.Description = xmlDescription != null ? xmlDescription.InnerText : string.Empty;
            int order = 0;
            // ImportOrder is only set when the attribute parses as an int; otherwise it keeps its
            // default.
            if (int.TryParse(xmlOrder?.InnerText, out order))
            {
                t.ImportOrder = order;
            }
            t.TranslationType = xmlTranslationType != null ? xmlTranslationType.InnerText : string.Empty;
            t.TranslationCategory = xmlTranslationCategory != null ? xmlTranslationCategory.InnerText : string.Empty;

            // Assigning the texts through the setter wires change handlers to the collection and
            // to each text. Languages is set afterwards, because the setter does not read it.
            t.Translations = texts;
            t.Languages = languages;

            return t;
        }


        #endregion

    }

    public class FlatTranslation
    {
        public string Id { get; set; }
        public string Lang { get; set; }
        public string Text { get; set; }
        public string Type { get; set; }
    }

    /// <summary>
    /// Wraps one Translation for property-based editing through CustomTypeHelper. The static
    /// initialized flag is shared by every wrapper, and Reset calls the helper's ClearProperties
    /// before lowering that flag.
    /// </summary>
    public class TranslationWrapper : CustomHelper.CustomTypeHelper<TranslationWrapper>
    {
        Translation translation;

        public static bool initialized = false;

        public TranslationWrapper(Translation translation)
        {
            this.translation = translation;
        }

        public static void Reset()
        {
            CustomHelper.CustomTypeHelper<TranslationWrapper>.ClearProperties();
            initialized = false;
        }

        //Translations
        public string GetId() { return translation.ID; }
        public string Text
        {
            // For a DOC translation the text is the Name; for any other type it is the ID passed
            // through RemoveTranslationTags. The setter always writes ID, so for a DOC translation
            // a value set here is not what reads back.
            get
            {
                if (translation.TranslationType == "DOC")
                {
                    return translation.Name;
                }
                else
                {
                    return StringFunctions.RemoveTranslationTags(translation.ID);
                }
            }
            set { translation.ID = value; RaisePropertyChanged("Text"); }
        }
        public string Type
        {
            get { return translation.TranslationType; }
            set { translation.TranslationType = value; RaisePropertyChanged("Type"); }
        }
        public string Category
        {
            get { return translation.TranslationCategory; }
            set { translation.TranslationCategory = value; RaisePropertyChanged("Category"); }
        }
        /// <summary>
        /// Copies the named wrapper property, read as a string through GetPropertyValue, into the
        /// first text for languageID. An unknown language changes nothing.
        /// </summary>
        public void UpdateTranslationFromProperty(string propertyName, string languageID)
        {
            TranslationText tt = translation.Translations.FirstOrDefault(x => x.LanguageID == languageID);
            if (tt != null)
            {
                tt.Text = this.GetPropertyValue<string>(propertyName);
            }
        }
        /// <summary>
        /// Reverse of UpdateTranslationFromProperty: it writes the language's text into the named
        /// property, and does nothing if no text has that LanguageID.
        /// </summary>
        public void UpdatePropertyFromTranslation(string propertyName, string languageID)
        {
            TranslationText tt = translation.Translations.FirstOrDefault(x => x.LanguageID == languageID);
            if (tt != null)
            {
                SetPropertyValue(propertyName, tt.Text);
            }
        }
        /// <summary>
        /// Returns the wrapped Translation's live collection, so edits to it reach the Translation
        /// itself.
        /// </summary>
        public ObservableCollectionEx<TranslationText> GetTranslationTexts() { return translation.Translations; }
    }

    public class TranslationsForReport
    {
        public string ReportId { get; set; }
        public string ReportName { get; set; }
        public List<string> TranslationIds { get; set; }
    }

    public class TranslationsForReportContainer
    {
        public string ReportContainerId { get; set; }
        public string ReportContainerName { get; set; }
        public List<string> TranslationIds { get; set; }

    }
}
