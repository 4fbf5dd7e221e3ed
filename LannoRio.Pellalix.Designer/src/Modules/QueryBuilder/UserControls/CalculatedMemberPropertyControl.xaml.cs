/*
 * Edits the properties of the calculated member that a QueryBuilderViewModel DataContext has
 * selected, writing format string, column type, doc type and name changes straight onto that
 * CalculatedMember. The constructor fills the format, column type and doc type choices from
 * MainShell state. The same fill methods run again on refresh clicks, accepted renames and new doc
 * types, refreshing the mapping dictionaries that the selector windows and the metadata text read.
 * Doc type lists carry a leading "None" entry with a null ID and a trailing "Create new..." entry
 * with ID "-1", and selection handling treats that last entry as a command. Several helpers are
 * static and take their dictionaries as arguments, clearing and refilling them in place.
 */
using LannoRio.Pellalix.Designer.Common;
using LannoRio.Pellalix.Designer.CommonControls;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Designer.UserControls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Pellalix.Common.Configuration;
using Pellalix.Common.Olap;
using System.Text;

namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder.UserControls
{
    /// <summary>
    /// Interaction logic for CalculatedMemberPropertyControl.xaml
    /// </summary>
    public partial class CalculatedMemberPropertyControl : UserControl
    {
        /// <summary>
        /// Set only while HandleCreateNew rebuilds DocTypes, so the selection changes raised by
        /// that rebuild are ignored instead of reopening the create dialog.
        /// </summary>
        private bool isUpdatingComboBoxWithNew;

        /// <summary>
        /// The metadata default is one collection instance shared by every control of this type
        /// until DocTypes is assigned; SetDocTypesCombo assigns a fresh collection from the
        /// constructor on.
        /// </summary>
        public static readonly DependencyProperty DocTypesProperty = DependencyProperty.Register(nameof(DocTypes), typeof(ObservableCollection<DocTypeSimple>), typeof(CalculatedMemberPropertyControl), new PropertyMetadata(new ObservableCollection<DocTypeSimple>()));
        public ObservableCollection<DocTypeSimple> DocTypes
        {
            get => (ObservableCollection<DocTypeSimple>)GetValue(DocTypesProperty);
            set => SetValue(DocTypesProperty, value);
        }
        /// <summary>
        /// Backing list of the format combo. Entries keep their surrounding double quotes, and
        /// AddItemIfNeeeded appends typed or loaded values to it.
        /// </summary>
        private List<string> formats = new List<string>();

        private List<string> columnTypes = new List<string>();
        /// <summary>
        /// Maps column type IDs to format strings from settings; only non-blank strings are stored,
        /// and GetColumnTypes refills it in place.
        /// </summary>
        private Dictionary<string, string> columnTypesToFormatStringMapping = new Dictionary<string, string>();
        /// <summary>
        /// The two description maps keep only non-blank text, first entry per ID, and are replaced
        /// with new dictionaries on each fill, while the category maps are cleared and refilled.
        /// </summary>
        private Dictionary<string, string> columnTypesToDescriptionMapping = new Dictionary<string, string>();
        private Dictionary<string, string> docTypesToDescriptionMapping = new Dictionary<string, string>();
        private Dictionary<string, string> columnTypesToCategoryMapping = new Dictionary<string, string>();
        private Dictionary<string, string> docTypesToCategoryMapping = new Dictionary<string, string>();

        /// <summary>
        /// InitializeComponent must run first because the combo boxes used below are created by it.
        /// Column types fill before doc types, and both read MainShell through Application.Current
        /// cast to App.
        /// </summary>
        public CalculatedMemberPropertyControl()
        {
            InitializeComponent();
            formats = new List<string>();
            // Format strings are kept quoted, the same form cboFormatString_LostFocus produces, so
            // a listed entry and the same value typed again compare equal.
            formats.Add("\"#0.0%\"");
            formats.Add("\"Percent\"");
            formats.Add("\"#0.0\"");
            formats.Add("\"#,#\"");
            formats.Add("\"#\"");
            cboFormatString.ItemsSource = formats;

            SetColumnTypesCombo();
            SetDocTypesCombo();
        }

        /// <summary>
        /// Descriptions come back as a new dictionary, while GetColumnTypes clears and refills the
        /// existing format and category dictionaries, so any holder of those references sees the
        /// new content.
        /// </summary>
        private void SetColumnTypesCombo()
        {
            columnTypesToDescriptionMapping = GetColumnTypesDescriptions();
            columnTypes = GetColumnTypes(columnTypesToFormatStringMapping, columnTypesToCategoryMapping);
            cboColumnType.ItemsSource = columnTypes;

        }

        private void SetDocTypesCombo()
        {
            // The previous selection is read before DocTypes is replaced, since the rebuild
            // creates new DocTypeSimple objects; the old choice is then found again by ID, with a
            // null ID matching the "None" entry.
            var previouslySelectedDocType = cboDocType.SelectedItem as DocTypeSimple;
            DocTypes = BuildDocTypes();
            if (previouslySelectedDocType != null)
            {
                cboDocType.SelectedItem = DocTypes.SingleOrDefault(i => i.ID == previouslySelectedDocType.ID);
            }

            docTypesToDescriptionMapping = GetDocTypesDescriptions();
			// Cleared and rebuilt on every call; Dictionary.Add throws if MainShell.DocTypes holds
			// the same ID twice.
			docTypesToCategoryMapping.Clear();
			foreach (DocType docType in (Application.Current as App).MainShell.DocTypes)
			{
				docTypesToCategoryMapping.Add(docType.ID, docType.Category);
			}
        }

        /// <summary>
        /// Entries are sorted by Name and each gets its default-language translated text; "None" is
        /// then put first and "Create new..." last. Example: shell doc types B and A give None, A,
        /// B, Create new....
        /// </summary>
        internal static ObservableCollection<DocTypeSimple> BuildDocTypes()
        {
            var result = new ObservableCollection<DocTypeSimple>();

            var docTypesCopy = (Application.Current as App).MainShell.DocTypes;
            // SingleOrDefault gives null when no language is default, and GetTranslatedText then
            // returns empty text; more than one default language throws.
            var defaultLanguage = (Application.Current as App).MainShell.CurrentProvider.GetLanguages().SingleOrDefault(x => x.IsDefault);
            foreach (var item in docTypesCopy.Where(x => !result.Any(y => y.ID == x.ID)).OrderBy(x => x.Name))
            {
                var transactionText = GetTranslatedText(defaultLanguage, item.ID);
                result.Add(new DocTypeSimple { ID = item.ID, Name = item.Name, TranslatedText = transactionText });
            }

            result.Insert(0, new DocTypeSimple { ID = null, Name = "None" });
            result.Add(new DocTypeSimple { ID = "-1", Name = "Create new...", Italicized = true });

            return result;
        }

        /// <summary>
        /// Returns empty text when the language is null, when no translation exists for the doc
        /// type ID, or when that translation has no entry for the language's ID.
        /// </summary>
        private static string GetTranslatedText(PellalixLanguage language, string docTypeId)
        {
            string result = string.Empty;
            if (language != null)
            {
                var translation = (Application.Current as App).MainShell.TranslationHandler.Translations.SingleOrDefault(x => x.ID == docTypeId);
                if (translation != null)
                {
                    var langTranslation = translation.Translations.SingleOrDefault(x => x.LanguageID == language.LanguageID);
                    if (langTranslation != null)
                    {
                        result = langTranslation.Text;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Column type IDs come first, with their categories recorded; then each settings format
        /// key not yet listed is added, and its value is stored only if non-blank and the key is
        /// new. Example: column types {Money} and settings {Percent: "#0.0%", Money: ""} yield
        /// None, Money, Percent, with only Percent mapped to a format. Both dictionaries passed in
        /// are cleared first.
        /// </summary>
        public static List<string> GetColumnTypes(Dictionary<string, string> columnTypesToFormatStringMapping, Dictionary<string, string> columnTypesToCategoryMapping)
        {
            var result = new List<string>();
            columnTypesToCategoryMapping.Clear();
            foreach (var ct in (Application.Current as App).MainShell.ColumnTypes)
            {
                result.Add(ct.ID);
                columnTypesToCategoryMapping.Add(ct.ID, ct.Category);
            }

            columnTypesToFormatStringMapping.Clear();
            
            foreach (var formatString in (Application.Current as App).MainShell.SettingsEngine.CalcMemberFormatStrings)
            {
                if (!result.Contains(formatString.Key))
                {
                    result.Add(formatString.Key);
                }

                if (!string.IsNullOrWhiteSpace(formatString.Value) && !columnTypesToFormatStringMapping.ContainsKey(formatString.Key))
                {
                    columnTypesToFormatStringMapping.Add(formatString.Key, formatString.Value);
                }
            }
            

            // Sorted with the default string comparer before "None" is inserted, so "None" stays
            // at index 0 whatever the sort order.
            result = result.OrderBy(x => x).ToList();
            result.Insert(0, "None");
            return result;
        }

        /// <summary>
        /// First entry per column type ID wins; types with blank descriptions get no entry, which
        /// GetColumnTypeMetaData reports as having no description.
        /// </summary>
        public static Dictionary<string, string> GetColumnTypesDescriptions()
        {
            var result = new Dictionary<string, string>();
            foreach (var docType in (Application.Current as App).MainShell.ColumnTypes)
            {
                if (!string.IsNullOrWhiteSpace(docType.Description) && !result.ContainsKey(docType.ID))
                {
                    result.Add(docType.ID, docType.Description);
                }
            }

            return result;
        }

        /// <summary>
        /// Same rule as for column types, applied to MainShell.DocTypes.
        /// </summary>
        public static Dictionary<string, string> GetDocTypesDescriptions()
        {
            var result = new Dictionary<string, string>();
            foreach (var docType in (Application.Current as App).MainShell.DocTypes)
            {
                if (!string.IsNullOrWhiteSpace(docType.Description) && !result.ContainsKey(docType.ID))
                {
                    result.Add(docType.ID, docType.Description);
                }
            }

            return result;
        }

        /// <summary>
        /// Fires when the format combo loses focus. A string SelectedValue wins over typed text,
        /// and blank input returns without touching the member.
        /// </summary>
        private void cboFormatString_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!(sender is ComboBox))
            {
                return;
            }

            string newValue = string.Empty;
            if ((sender as ComboBox).SelectedValue != null && (sender as ComboBox).SelectedValue is string)
            {
                newValue = (sender as ComboBox).SelectedValue.ToString();
            }
            else
            {
                newValue = (sender as ComboBox).Text;
            }

            if (string.IsNullOrWhiteSpace(newValue))
            {
                return;
            }

            // A quote is added to whichever end lacks one. Example: typed #0.00 becomes "#0.00",
            // and "#0.00 with only an opening quote gains just the closing one.
            if (!newValue.StartsWith("\""))
            {
                newValue = "\"" + newValue;
            }

            if (!newValue.EndsWith("\""))
            {
                newValue = newValue + "\"";
            }

            // The value is added to the list before it is written to the member, so the combo can
            // offer it later.
            AddItemIfNeeeded((sender as ComboBox), newValue);

            var viewModel = DataContext as QueryBuilderViewModel;
            if (viewModel != null)
            {
                if (viewModel.SelectedElement is CalculatedMember calculatedMember)
                {
                    calculatedMember.FormatString = newValue;
                }
            }
        }

        /// <summary>
        /// Comparison is exact and case-sensitive against the combo's ItemsSource, while new values
        /// go into formats, the source of cboFormatString, which is the combo passed in each shown
        /// call.
        /// </summary>
        private void AddItemIfNeeeded(ComboBox comboBox, string value)
        {
            var exists = false;
            foreach (var item in comboBox.ItemsSource)
            {
                if (item is string && (item as string).Equals(value))
                {
                    exists = true;
                }
            }

            if (!exists)
            {
                formats.Add(value);
            }
        }

        private void tbDeclaredMemberName_LostFocus(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as QueryBuilderViewModel;
            if (viewModel != null)
            {
                if (viewModel.SelectedElement is CalculatedMember)
                {
                    TextBox txt = e.OriginalSource as TextBox;
                    if (txt != null)
                    {
                        // Read before UpdateSource, so it holds the name in force before the edit;
                        // it stays "<Unknown>" when the binding source is not a CalculatedMember.
                        var oldMemberName = "<Unknown>";
                        var bindingExpession = txt.GetBindingExpression(TextBox.TextProperty);
                        if (bindingExpession != null)
                        {
                            if (bindingExpession.ResolvedSource is CalculatedMember)
                            {
                                oldMemberName = (bindingExpession.ResolvedSource as CalculatedMember).Name;
                            }

                            // The binding uses UpdateSourceTrigger=Explicit, so the typed name
                            // reaches the member only here. Each check below runs after the new
                            // name is already written. A revert sets the TextBox text back and
                            // the old name is written to the source again afterwards.
                            bindingExpession.UpdateSource();
                        }

                        // Checks run in order: empty text, then characters, then duplicates; each
                        // failure shows a warning dialog and puts the old name back in the
                        // TextBox.
                        if (string.IsNullOrWhiteSpace(txt.Text))
                        {
                            new UserInfoDialog("A Calculated Member can not have an empty name, reverting to old value.", "Calculated Member Name", UserDialogTypes.UserWarning, UserInfoDialogButton.OK);
                            txt.Text = oldMemberName;
                        }
                        else
                        {
                            if (!IsValidMemberName(txt.Text))
                            {
                                new UserInfoDialog("Non-valid Calculated Member name, reverting to old value.", "Calculated Member Name", UserDialogTypes.UserWarning, UserInfoDialogButton.OK);
                                txt.Text = oldMemberName;
                            }
                            else
                            {
                                // Compared with more than one because the edited member already
                                // carries the new name after UpdateSource and matches itself. Case
                                // is ignored: with members Sales and Cost, renaming Cost to
                                // "sales" counts two and reverts to Cost.
                                if (viewModel.QueryDefinition.CalculatedMembers.Count(x => x.Name.Equals(txt.Text, StringComparison.CurrentCultureIgnoreCase)) > 1)
                                {
                                    new UserInfoDialog("You can not have two Calculated Members with the same name, reverting to old value.", "Calculated Member Name", UserDialogTypes.UserWarning, UserInfoDialogButton.OK);
                                    // If the text already equals the old name, reverting would
                                    // keep the duplicate, so a placeholder text is shown instead.
                                    if (txt.Text.Equals(oldMemberName, StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        txt.Text = "<Invalid old value - please change>";
                                    }
                                    else
                                    {
                                        txt.Text = oldMemberName;
                                    }
                                }
                            }
                        }

                        // Writes a reverted name back to the member; this comparison is ordinal
                        // and case-sensitive.
                        if (bindingExpession != null && txt.Text == oldMemberName)
                        {
                            bindingExpession.UpdateSource();
                        }

                        // Only an accepted rename leaves text that differs from the old name.
                        if (txt.Text != oldMemberName)
                        {
                            SetDocTypesCombo();//update in case of new doctypes
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A name wrapped in square brackets is accepted whatever it contains; otherwise every
        /// character must be a Unicode letter, digit or underscore. Example: "[Net Sales]" and
        /// "Net_Sales2" pass, "Net Sales" fails on the space.
        /// </summary>
        private bool IsValidMemberName(string text)
        {
            if (text.StartsWith('[') && text.EndsWith(']'))
            {
                return true;
            }

            return !text.Any(ch => !IsLetterOrDigitOrUnderscore(ch));
        }

        private bool IsLetterOrDigitOrUnderscore(char c)
        {
            return c == '_' || char.IsLetterOrDigit(c);
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A DataContext that is not a QueryBuilderViewModel, or is null, skips the update.
            if ((DataContext as QueryBuilderViewModel)?.SelectedElement != null && (DataContext as QueryBuilderViewModel).SelectedElement is CalculatedMember)
            {
                // Makes sure the newly selected member's format string is among the format
                // choices.
                AddItemIfNeeeded(cboFormatString, ((DataContext as QueryBuilderViewModel).SelectedElement as CalculatedMember).FormatString);

                SetDocTypesCombo();
            }
        }

        /// <summary>
        /// Runs once the control is loaded. A member whose ColumnType is not in the listed column
        /// types, null included, is reset to "None" and the user is told, unless the element is a
        /// read-only system element. The lookup is case-sensitive.
        /// </summary>
        private void me_Loaded(object sender, RoutedEventArgs e)
        {
            var vm = (DataContext as QueryBuilderViewModel);
            if (vm.SelectedElement is CalculatedMember calculatedMemberToCheck && !vm.IsSystemElementAndReadOnly && !columnTypes.Contains(calculatedMemberToCheck.ColumnType))
            {
                calculatedMemberToCheck.ColumnType = "None";
                new UserInfoDialog("Forced ColumnType from an unknown type to \"None\"", UserDialogTypes.UserInformation, UserInfoDialogButton.OK);
            }
        }

        private void cboColumnType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only a single-item change away from "None" clears the member's format string;
            // changes between two other types keep it.
            if (e.RemovedItems.Count == 1 && e.RemovedItems[0].ToString() == "None" && e.AddedItems.Count == 1 &&
                e.AddedItems[0].ToString() != "None")
            {
                var calculatedMember = (DataContext as QueryBuilderViewModel).SelectedElement as CalculatedMember;
                if (calculatedMember != null)
                {
                    calculatedMember.FormatString = null;
                }
            }

            // Recomputed on every selection change; a change that adds no item yields empty text.
            MetaDataOfSelectedColumnType = GetColumnTypeMetaData(e, columnTypesToDescriptionMapping, columnTypesToFormatStringMapping);
        }

        /// <summary>
        /// Describes the selected column type, built by GetColumnTypeMetaData; empty by default.
        /// </summary>
        public static readonly DependencyProperty MetaDataOfSelectedColumnTypeProperty = DependencyProperty.Register(nameof(MetaDataOfSelectedColumnType), typeof(string), typeof(CalculatedMemberPropertyControl), new PropertyMetadata(string.Empty));
        public string MetaDataOfSelectedColumnType
        {
            get => (string)GetValue(MetaDataOfSelectedColumnTypeProperty);
            set => SetValue(MetaDataOfSelectedColumnTypeProperty, value);
        }

        /// <summary>
        /// Only the first added item is described. The format line appears only when a format
        /// mapping is passed, and the description line always follows without a trailing newline.
        /// Example: "Percent" mapped to "#0.0%" with no description gives the format line and then
        /// "There is no Description for Visualization Type Percent". No added items give an empty
        /// string.
        /// </summary>
        public static string GetColumnTypeMetaData(SelectionChangedEventArgs e, Dictionary<string, string> columnTypesToDescriptionMapping, Dictionary<string, string> columnTypesToFormatStringMapping = null)
        {
            var sb = new StringBuilder();
            if (e.AddedItems.Count > 0)
            {
                if (columnTypesToFormatStringMapping != null)
                {
                    if (columnTypesToFormatStringMapping.TryGetValue(e.AddedItems[0].ToString(), out string formatString))
                    {
                        sb.AppendLine($"FormatString of Visualization Type {e.AddedItems[0]} is {formatString}");
                    }
                    else
                    {
                        sb.AppendLine($"There is no FormatString for Visualization Type {e.AddedItems[0]}");
                    }
                }

                if (columnTypesToDescriptionMapping.TryGetValue(e.AddedItems[0].ToString(), out string description))
                {
                    sb.Append($"Description of Visualization Type {e.AddedItems[0]} is \"{description}\"");
                }
                else
                {
                    sb.Append($"There is no Description for Visualization Type {e.AddedItems[0]}");
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Opens the column type selector modally over the main shell with the current lists,
        /// mappings and the member's type; the member changes only when the dialog returns true.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            CalculatedMember calculatedMemberToCheck = null;
            var viewModel = (DataContext as QueryBuilderViewModel);
            if (viewModel != null)
            {
                if (viewModel.SelectedElement is CalculatedMember)
                {
                    calculatedMemberToCheck = viewModel.SelectedElement as CalculatedMember;
                    var wantToUse = new ColumnTypeSelectorWindow(columnTypes, columnTypesToFormatStringMapping, columnTypesToDescriptionMapping, columnTypesToCategoryMapping, calculatedMemberToCheck.ColumnType);
                    wantToUse.Owner = (Application.Current as App).MainShell;
                    var result = wantToUse.ShowDialog();
                    if (result == true)
                    {
                        calculatedMemberToCheck.ColumnType = wantToUse.ColumnType;
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern for doc types; the DocTypes passed in still contains the "None" and "Create
        /// new..." entries.
        /// </summary>
        private void Button_DocType_Click(object sender, RoutedEventArgs e)
        {
            CalculatedMember calculatedMemberToCheck = null;
            var viewModel = (DataContext as QueryBuilderViewModel);
            if (viewModel != null)
            {
                if (viewModel.SelectedElement is CalculatedMember)
                {
                    calculatedMemberToCheck = viewModel.SelectedElement as CalculatedMember;
                    var wantToUse = new DocTypeSelectorWindow(DocTypes, docTypesToDescriptionMapping, docTypesToCategoryMapping, calculatedMemberToCheck.DocTypeId, calculatedMemberToCheck.UniqueName);
                    wantToUse.Owner = (Application.Current as App).MainShell;
                    var result = wantToUse.ShowDialog();
                    if (result == true)
                    {
                        calculatedMemberToCheck.DocTypeId = wantToUse.DocTypeId;
                    }
                }
            }
        }

        /// <summary>
        /// Marks the UI busy, then opens administration on the global settings page.
        /// </summary>
        private void imgAdmin_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            UIServices.SetBusyState();
            (Application.Current as App).MainShell.DoOpenAdministration();
            (Application.Current as App).MainShell.SelectGlobalSettings();
        }

        /// <summary>
        /// Re-reads column types and their mappings only; doc types have their own refresh handler.
        /// </summary>
        private void imgRefresh_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            UIServices.SetBusyState();

            this.SetColumnTypesCombo();
        }

        private void cboDocType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            HandleCreateNew(sender, e);
        }

        /// <summary>
        /// Acts only when the selection moves from a single real entry to the "Create new..." entry
        /// with ID "-1". Setting SelectedItem back to the earlier entry raises this handler again,
        /// but then the removed item is the "-1" entry, so the check fails and no loop starts.
        /// </summary>
        private void HandleCreateNew(object sender, SelectionChangedEventArgs e)
        {
            if (isUpdatingComboBoxWithNew)
            {
                return;
            }

            if (e.AddedItems.Count == 1 && e.AddedItems[0] is DocTypeSimple && (e.AddedItems[0] as DocTypeSimple).ID == "-1" &&
                    e.RemovedItems.Count == 1 && e.RemovedItems[0] is DocTypeSimple && (e.RemovedItems[0] as DocTypeSimple).ID != "-1")
            {
                // A cancelled dialog or a blank name falls through to restoring the earlier
                // selection.
                var newWindow = new EnterTextWindow("New Doc Type", "Name of new Doc Type:");
                if (newWindow.ShowDialog() == true)
                {
                    var txt = newWindow.EnteredText.Trim();
                    if (!string.IsNullOrWhiteSpace(txt))
                    {
                        // Names are compared exactly after trimming; an existing name restores the
                        // earlier selection.
                        if ((Application.Current as App).MainShell.DocTypes.Any(x => x.Name == txt))
                        {
                            new UserInfoDialog("Doc type already exists", UserDialogTypes.UserError);
                            (sender as ComboBox).SelectedItem = e.RemovedItems[0];
                            return;
                        }

                        var newElm = SaveNewDocType(txt);

                        // The flag brackets the rebuild so the selection changes it raises are
                        // ignored; the new entry is then selected by ID, or nothing if the rebuilt
                        // list lacks it.
                        isUpdatingComboBoxWithNew = true;
                        SetDocTypesCombo();
                        isUpdatingComboBoxWithNew = false;
                        (sender as ComboBox).SelectedItem = DocTypes.SingleOrDefault(x => x.ID == newElm.ID);
                        return;
                    }
                }

                (sender as ComboBox).SelectedItem = e.RemovedItems[0];
            }
        }

        /// <summary>
        /// Creates the doc type with a new GUID string as ID and saves it, then saves a "DOC"
        /// translation over every provider language in which only the first default language gets
        /// the name as text. The shell's doc types are then cleared and the new DocType returned so
        /// callers can find it by ID.
        /// </summary>
        internal static DocType SaveNewDocType(string text)
        {
            var wantToSave = new DocType { ID = Guid.NewGuid().ToString(), Name = text, IsNew = true };

            (Application.Current as App).MainShell.CurrentProvider.SaveDocType(wantToSave);

            var languageList = (Application.Current as App).MainShell.CurrentProvider.GetLanguages();
            var translation = new Translation(wantToSave.ID, languageList);
            translation.IsNew = true;
            translation.TranslationType = "DOC";
            foreach (var language in languageList)
            {
                if (language.IsDefault)
                {
                    translation.SetTranslationText(language.LanguageID, wantToSave.Name, null);
                    break;
                }
            }

            (Application.Current as App).MainShell.CurrentProvider.SaveDocTranslation(translation);

            (Application.Current as App).MainShell.ClearDocTypes();
            return wantToSave;
        }

        private void imgAdminDocType_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            UIServices.SetBusyState();
            (Application.Current as App).MainShell.DoOpenAdministration();
            (Application.Current as App).MainShell.SelectGlobalSettings();
        }

        private void imgRefreshDocType_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Rebuilds the doc type list, keeping the current choice by ID.
            SetDocTypesCombo();
        }

        private void imgInsertTranslation_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The list is rebuilt only after a confirmed translation, so the new translated text
            // shows.
            if (Translate(cboDocType))
            {
                SetDocTypesCombo();
            }
        }

        /// <summary>
        /// Refuses with a message when "None" or "Create new..." is selected. Only the first
        /// translation the provider returns for the doc type is edited, in the window's simple
        /// mode. Returns false when the window closes with false, and true after the translations
        /// are sent for saving and the selected entry's TranslatedText is refreshed.
        /// </summary>
        internal static bool Translate(ComboBox cbo)
        {
            var translations = new ObservableCollection<Translation>();

            var selectedDocType = (cbo.SelectedItem as DocTypeSimple).ID;
            if (selectedDocType == null || selectedDocType == "-1")
            {
                new UserInfoDialog("You have to select a Doc Type first!", "Translation", UserDialogTypes.UserExclamation);
                return false;
            }
            var tmp = (Application.Current as App).MainShell.CurrentProvider.GetDocTranslations(selectedDocType, null);
            var itemToTranslate = tmp.First();
            translations.Add(tmp.First());

            var wantToUse = new TranslationWindow(ref translations);
            wantToUse.ShowSimpleMode();
            wantToUse.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            if (wantToUse.ShowDialog() == false)
            {
                return false;
            }
            else
            {
                //its not enough to just have translations in the translations-collection. We need to notify the SaveTranslationsfrom within the TranslationWindow
                SaveTranslations.Send(translations);
            }

            // The default language comes from the edited translation's language list, and the text
            // is looked up again through the shell's TranslationHandler.
            var defaultLanguage = itemToTranslate.Languages.SingleOrDefault(x => x.IsDefault);

            (cbo.SelectedItem as DocTypeSimple).TranslatedText = GetTranslatedText(defaultLanguage, selectedDocType);
            return true;
        }
    }
}
