using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Providers.Database;
using Pellalix.Common.Configuration;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace LannoRio.Pellalix.Designer.Modules.Translations.ViewModels
{
    /// <summary>
    /// The framework's translations in its languages. One instance is the shell's TranslationHandler:
    /// the converters read its Translations, the Translations pane edits them, and translations edited
    /// elsewhere (TranslationWindow, sent with the SaveTranslations message) are saved through it.
    /// </summary>
    public class TranslationsViewModel : BaseViewModel
    {
        /// <summary>
        /// The TranslationType of the doc type translations, which are saved as doc translations.
        /// </summary>
        private const string DocTranslationType = "DOC";

        private ObservableCollection<Translation> _translations;
        private Translation _selectedTranslation;

        public TranslationsViewModel(FrameworkDbProvider provider)
        {
            this.FrameworkDbProvider = provider;
            Languages = provider.GetLanguages();
            RefreshTranslations();
        }

        /// <summary>
        /// The languages a translation holds a text in.
        /// </summary>
        public List<PellalixLanguage> Languages { get; private set; }

        public ObservableCollection<Translation> Translations
        {
            get { return _translations; }
            set
            {
                if (_translations != value)
                {
                    _translations = value;
                    RaisePropertyChanged("Translations");
                }
            }
        }

        public Translation SelectedTranslation
        {
            get { return _selectedTranslation; }
            set
            {
                if (_selectedTranslation != value)
                {
                    _selectedTranslation = value;
                    RaisePropertyChanged("SelectedTranslation");
                }
            }
        }

        /// <summary>
        /// Reads all translations from the framework.
        /// </summary>
        private void RefreshTranslations()
        {
            ObservableCollection<Translation> translations = new ObservableCollection<Translation>();
            foreach (Translation translation in FrameworkDbProvider.GetTranslations())
            {
                AddMissingLanguages(translation);
                translations.Add(translation);
            }
            Translations = translations;
        }

        /// <summary>
        /// Adds a new custom translation with an empty text in each language and selects it. The ID
        /// gets the translation tags ([[…]]) that captions use to refer to it. Returns false when a
        /// translation with that ID exists.
        /// </summary>
        public bool AddTranslation(string id)
        {
            string taggedId = id.StartsWith("[[") && id.EndsWith("]]") ? id : "[[" + id + "]]";
            if (Translations.Any(x => x.ID == taggedId))
            {
                return false;
            }

            Translation translation = new Translation(taggedId, Languages);
            translation.IsNew = true;
            translation.IsDirty = true;
            Translations.Add(translation);
            SelectedTranslation = translation;
            return true;
        }

        /// <summary>
        /// Saves one translation through the framework; doc type translations are saved as doc
        /// translations.
        /// </summary>
        public bool SaveTranslation(Translation translation)
        {
            if (translation.TranslationTypeTrimmed == DocTranslationType)
            {
                return FrameworkDbProvider.SaveDocTranslation(translation);
            }
            return FrameworkDbProvider.SaveTranslation(translation);
        }

        /// <summary>
        /// Saves the translations edited outside the pane (the payload of the SaveTranslations
        /// message) and puts them in the list in place of the ones read before, so that the
        /// converters show the new texts at once.
        /// </summary>
        public void SaveTranslations(ObservableCollection<Translation> translations)
        {
            foreach (Translation translation in translations)
            {
                if (!SaveTranslation(translation))
                {
                    new UserInfoDialog("Could not save the translation '" + translation.ID + "'." + Environment.NewLine + FrameworkDbProvider.SQLErrorMessage, "Save failed", UserDialogTypes.UserError);
                    continue;
                }

                AddMissingLanguages(translation);
                Translation old = Translations.FirstOrDefault(x => x.ID == translation.ID && x.TranslationTypeTrimmed == translation.TranslationTypeTrimmed);
                if (old == null)
                {
                    Translations.Add(translation);
                }
                else
                {
                    Translations[Translations.IndexOf(old)] = translation;
                }
            }
        }

        /// <summary>
        /// Gives the translation an empty text in each language it has none in, so that every
        /// language can be filled in; the translation stays unchanged until a text is typed.
        /// </summary>
        private void AddMissingLanguages(Translation translation)
        {
            bool wasDirty = translation.IsDirty;
            foreach (PellalixLanguage language in Languages.Where(l => !translation.Translations.Any(x => x.LanguageID == l.LanguageID)))
            {
                translation.AddTranslationText(new TranslationText() { LanguageID = language.LanguageID });
            }
            translation.IsDirty = wasDirty;
        }
    }
}
