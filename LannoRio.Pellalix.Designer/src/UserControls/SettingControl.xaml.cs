/*
 * Shows and edits one editor-config default held in the application's settings engine, reached
 * through the MainShell of the running App. The key for every read, write and clear is built from
 * SettingObjectType, SettingEvalTag and SettingName, always with ConfigType.EditorConfig. The
 * SettingType string picks the value type and, on saving, how the value is taken from the hosted
 * editor in ValueFrameworkElement. UpdateDefaultInfo reads the stored value into Setting and
 * builds SettingTooltip; it runs when the data context or SettingEvalTag changes and after every
 * set or clear. The clear button also raises SettingClearedCallback.
 */
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using Pellalix.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using ObjectType = LannoRio.Pellalix.Engine.General.ObjectType;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for SettingControl.xaml
    /// </summary>
    public partial class SettingControl : UserControl
    {
        #region Dependency Property
        /// <summary>
        /// Selects the branch taken in UpdateDefaultInfo and btnSetSettingAsDefault_Click. The
        /// default empty string, or any unlisted name, matches no case: nothing is read or written,
        /// and the tooltip reports "not set" while Setting keeps its previous text.
        /// </summary>
        public static readonly DependencyProperty SettingTypeProperty =
         DependencyProperty.Register("SettingType", typeof(string), typeof(SettingControl),
         new PropertyMetadata(string.Empty));

        public string SettingType
        {
            get { return (string)GetValue(SettingTypeProperty); }
            set { SetValue(SettingTypeProperty, value); }
        }

        /// <summary>
        /// Part of the settings-engine key for every get, set and clear call. Defaults to Glass.
        /// </summary>
        public static readonly DependencyProperty SettingObjectTypeProperty =
         DependencyProperty.Register("SettingObjectType", typeof(ObjectType), typeof(SettingControl),
         new PropertyMetadata(ObjectType.Glass));

        public ObjectType SettingObjectType
        {
            get { return (ObjectType)GetValue(SettingObjectTypeProperty); }
            set { SetValue(SettingObjectTypeProperty, value); }
        }

        /// <summary>
        /// Part of the settings-engine key. Also decides the tooltip wording: "GLOBAL" gives
        /// "Global default is ...", and any other tag gives "Default for &lt;tag&gt; is ...". The
        /// callback runs only on a real change, not for the initial default.
        /// </summary>
        public static readonly DependencyProperty SettingEvalTagProperty =
         DependencyProperty.Register("SettingEvalTag", typeof(string), typeof(SettingControl),
         new PropertyMetadata("GLOBAL", new PropertyChangedCallback(settingEvalTagPropertyChangedCallback)));

        /// <summary>
        /// Refreshes the shown default so that it belongs to the new tag rather than the old one.
        /// </summary>
        private static void settingEvalTagPropertyChangedCallback(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if (d is SettingControl control)
            {
                control.UpdateDefaultInfo();
            }
        }

        public string SettingEvalTag
        {
            get { return (string)GetValue(SettingEvalTagProperty); }
            set { SetValue(SettingEvalTagProperty, value); }
        }

        /// <summary>
        /// Passed as settingsKey to every setter, reader and ClearSetting, so it names the single
        /// entry this control works on.
        /// </summary>
        public static readonly DependencyProperty SettingNameProperty =
         DependencyProperty.Register("SettingName", typeof(string), typeof(SettingControl),
         new PropertyMetadata(string.Empty));

        public string SettingName
        {
            get { return (string)GetValue(SettingNameProperty); }
            set { SetValue(SettingNameProperty, value); }
        }

        /// <summary>
        /// Display text of the stored value, taken from the value's ToString, or the literal "Not
        /// set" when the engine reports no value. It is overwritten on each UpdateDefaultInfo.
        /// </summary>
        public static readonly DependencyProperty SettingProperty =
         DependencyProperty.Register("Setting", typeof(string), typeof(SettingControl),
         new PropertyMetadata(string.Empty));

        public string Setting
        {
            get { return (string)GetValue(SettingProperty); }
            set { SetValue(SettingProperty, value); }
        }

        /// <summary>
        /// Derived text rebuilt by UpdateDefaultInfo from Setting, SettingEvalTag and whether a
        /// value exists, so any value assigned from outside lasts only until the next refresh.
        /// </summary>
        public static readonly DependencyProperty SettingTooltipProperty =
           DependencyProperty.Register("SettingTooltip", typeof(string), typeof(SettingControl),
           new PropertyMetadata(string.Empty));

        public string SettingTooltip
        {
            get { return (string)GetValue(SettingTooltipProperty); }
            set { SetValue(SettingTooltipProperty, value); }
        }

        public static readonly DependencyProperty SettingTooltip2Property =
           DependencyProperty.Register("SettingTooltip2", typeof(string), typeof(SettingControl),
           new PropertyMetadata(string.Empty));

        public string SettingTooltip2
        {
            get { return (string)GetValue(SettingTooltip2Property); }
            set { SetValue(SettingTooltip2Property, value); }
        }

        /// <summary>
        /// Editor whose current value the set button saves. Its type must match SettingType:
        /// TextBox, ComboBox, CheckBox, RadNumericUpDown or ColorPickerControl. Otherwise the
        /// as-cast yields null and the member access that follows throws NullReferenceException.
        /// The "String" case is the only one that silently writes nothing for other types.
        /// </summary>
        public static readonly DependencyProperty ValueFrameworkElementProperty =
         DependencyProperty.Register("ValueFrameworkElement", typeof(FrameworkElement), typeof(SettingControl),
         new PropertyMetadata(null));

        public FrameworkElement ValueFrameworkElement
        {
            get { return (FrameworkElement)GetValue(ValueFrameworkElementProperty); }
            set { SetValue(ValueFrameworkElementProperty, value); }
        }

        public static readonly DependencyProperty ReadOnlyProperty =
           DependencyProperty.Register("ReadOnly", typeof(bool), typeof(SettingControl),
           new PropertyMetadata(false));

        public bool ReadOnly
        {
            get { return (bool)GetValue(ReadOnlyProperty); }
            set { SetValue(ReadOnlyProperty, value); }
        }
        /// <summary>
        /// Raised after a clear and after the display has been refreshed, with SettingName as the
        /// argument.
        /// </summary>
        public event EventHandler<string> SettingClearedCallback;
        #endregion

        #region Constructors
        public SettingControl()
        {
            InitializeComponent();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Handles a data-context change by re-reading the stored default, so a reused control
        /// shows the value for its current key.
        /// </summary>
        private void me_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateDefaultInfo();
        }

        /// <summary>
        /// Calls GetFromSettingsEngine&lt;T&gt; with T chosen by SettingType, then formats the
        /// result. Example: SettingType "Double", tag "GLOBAL", engine returns true with 2.5, so
        /// Setting becomes "2.5" (current-culture formatting) and the tooltip reads "Global default
        /// is 2.5". Public, so hosts can also force a refresh.
        /// </summary>
        public void UpdateDefaultInfo()
        {
            bool valueExists = false;
            switch (this.SettingType)
            {
                // Both string kinds read a plain string, so a colour is shown as its stored text.
                case "String":
                case "ColorString":
                    valueExists = ((App)App.Current).MainShell.GetFromSettingsEngine<string>(this.SettingObjectType, ConfigType.EditorConfig, this.SettingEvalTag, this.SettingName, out var resultSTR);
                    this.Setting = valueExists ? resultSTR : "Not set";
                    break;
                case "StringFromComboBox":
                    valueExists = ((App)App.Current).MainShell.GetFromSettingsEngine<string>(this.SettingObjectType, ConfigType.EditorConfig, this.SettingEvalTag, this.SettingName, out var resultSTR2);
                    this.Setting = valueExists ? resultSTR2 : "Not set";
                    break;
                // Both double kinds read a non-nullable double, whatever editor supplied the
                // value.
                case "Double":
                case "DoubleFromTextBox":
                    valueExists = ((App)App.Current).MainShell.GetFromSettingsEngine<double>(this.SettingObjectType, ConfigType.EditorConfig, this.SettingEvalTag, this.SettingName, out var result);
                    this.Setting = valueExists ? result.ToString() : "Not set";
                    break;
                // A stored value that exists but is null gives an empty string from ToString, so
                // Setting becomes empty rather than "Not set".
                case "NullableFloat":
                    valueExists = ((App)App.Current).MainShell.GetFromSettingsEngine<float?>(this.SettingObjectType, ConfigType.EditorConfig, this.SettingEvalTag, this.SettingName, out var result2);
                    this.Setting = valueExists ? result2.ToString() : "Not set";
                    break;
                case "IntFromTextBox":
                    valueExists = ((App)App.Current).MainShell.GetFromSettingsEngine<int>(this.SettingObjectType, ConfigType.EditorConfig, this.SettingEvalTag, this.SettingName, out var result3);
                    this.Setting = valueExists ? result3.ToString() : "Not set";
                    break;
                case "NullableIntFromTextBox":
                    valueExists = ((App)App.Current).MainShell.GetFromSettingsEngine<int?>(this.SettingObjectType, ConfigType.EditorConfig, this.SettingEvalTag, this.SettingName, out var result4);
                    this.Setting = valueExists ? result4.ToString() : "Not set";
                    break;
                case "Bool":
                    valueExists = ((App)App.Current).MainShell.GetFromSettingsEngine<bool>(this.SettingObjectType, ConfigType.EditorConfig, this.SettingEvalTag, this.SettingName, out var result5);
                    this.Setting = valueExists ? result5.ToString() : "Not set";  
                    break;
                case "NullableBool":
                    valueExists = ((App)App.Current).MainShell.GetFromSettingsEngine<bool?>(this.SettingObjectType, ConfigType.EditorConfig, this.SettingEvalTag, this.SettingName, out var result6);
                    this.Setting = valueExists ? result6.ToString() : "Not set";
                    break;
                case "PellalixGridSelectionMode":
                    valueExists = ((App)App.Current).MainShell.GetFromSettingsEngine<PellalixGridSelectionMode>(this.SettingObjectType, ConfigType.EditorConfig, this.SettingEvalTag, this.SettingName, out var result7);
                    this.Setting = valueExists ? result7.ToString() : "Not set";
                    break;
                case "PellalixGridLinesVisibility":
                    valueExists = ((App)App.Current).MainShell.GetFromSettingsEngine<PellalixGridLinesVisibility>(this.SettingObjectType, ConfigType.EditorConfig, this.SettingEvalTag, this.SettingName, out var result8);
                    this.Setting = valueExists ? result8.ToString() : "Not set";
                    break;
                case "ReportGridLengthType":
                    valueExists = ((App)App.Current).MainShell.GetFromSettingsEngine<ReportGridLengthType>(this.SettingObjectType, ConfigType.EditorConfig, this.SettingEvalTag, this.SettingName, out var result9);
                    this.Setting = valueExists ? result9.ToString() : "Not set";
                    break;
                // Reads the same enum type as "ReportGridLengthType". The two names differ only in
                // the SettingType string.
                case "ReportGridLengthTypeForApp":
                    valueExists = ((App)App.Current).MainShell.GetFromSettingsEngine<ReportGridLengthType>(this.SettingObjectType, ConfigType.EditorConfig, this.SettingEvalTag, this.SettingName, out var result10);
                    this.Setting = valueExists ? result10.ToString() : "Not set";
                    break;
                case "ColumnDisplayType":
                    valueExists = ((App)App.Current).MainShell.GetFromSettingsEngine<ColumnDisplayType>(this.SettingObjectType, ConfigType.EditorConfig, this.SettingEvalTag, this.SettingName, out var result11);
                    this.Setting = valueExists ? result11.ToString() : "Not set";
                    break;
                case "ColumnSeperator":
                    valueExists = ((App)App.Current).MainShell.GetFromSettingsEngine<ColumnSeperator>(this.SettingObjectType, ConfigType.EditorConfig, this.SettingEvalTag, this.SettingName, out var result12);
                    this.Setting = valueExists ? result12.ToString() : "Not set";
                    break;
                case "AlternativeAxesMode":
                    valueExists = ((App)App.Current).MainShell.GetFromSettingsEngine<AlternativeAxesMode>(this.SettingObjectType, ConfigType.EditorConfig, this.SettingEvalTag, this.SettingName, out var result13);
                    this.Setting = valueExists ? result13.ToString() : "Not set";
                    break;
            }
            // For the bool kinds an empty Setting, which comes from a stored null bool?, is shown
            // as "null". "True" and "False" are then reworded across the whole tooltip. Example:
            // tag "Grid" with false stored gives "Default for Grid is disabled".
            if (this.SettingType == "Bool" || this.SettingType == "NullableBool")
            {
                if (this.SettingEvalTag == "GLOBAL")
                {
                    this.SettingTooltip = valueExists ? "Global default is " + (string.IsNullOrWhiteSpace(this.Setting) ? "null" : this.Setting) : "Global default is not set";
                    this.SettingTooltip = this.SettingTooltip.Replace("True", "enabled").Replace("False", "disabled");
                }
                else
                {
                    this.SettingTooltip = valueExists ? "Default for " + this.SettingEvalTag + " is " + (string.IsNullOrWhiteSpace(this.Setting) ? "null" : this.Setting) : "Default for " + this.SettingEvalTag + " is not set";
                    this.SettingTooltip = this.SettingTooltip.Replace("True", "enabled").Replace("False", "disabled");
                }
            }
            else
            {
                // Other kinds check only for null, so an empty stored string appears as nothing
                // after "is ". When no value exists the tooltip uses its own "not set" wording,
                // not the "Not set" text held in Setting.
                if (this.SettingEvalTag == "GLOBAL")
                {
                    this.SettingTooltip = valueExists ? "Global default is " + (this.Setting == null ? "null" : this.Setting) : "Global default is not set";
                }
                else
                {
                    this.SettingTooltip = valueExists ? "Default for " + this.SettingEvalTag + " is " + (this.Setting == null ? "null" : this.Setting) : "Default for " + this.SettingEvalTag + " is not set";
                }
            }
        }
        
        /// <summary>
        /// Takes the editor's current value in the form SettingType requires and writes it, then
        /// refreshes, so Setting and the tooltip show what the engine now holds, not the raw editor
        /// text.
        /// </summary>
        private void btnSetSettingAsDefault_Click(object sender, RoutedEventArgs e)
        {
            switch (this.SettingType)
            {
                case "String":                
                    // Accepts either a TextBox or a TranslationControl. For any other editor type
                    // nothing is written.
                    if (this.ValueFrameworkElement is TextBox)
                    {
                        SetString((this.ValueFrameworkElement as TextBox).Text, this.SettingName);
                    }
                    if (this.ValueFrameworkElement is CommonControls.TranslationControl)
                    {
                        SetString((this.ValueFrameworkElement as CommonControls.TranslationControl).Text, this.SettingName);
                    }
                    break;
                case "StringFromComboBox":
                    // SelectedItem as string yields null when nothing is selected or the item is
                    // not a string, and that null is written as the value.
                    SetString((this.ValueFrameworkElement as ComboBox).SelectedItem as string, this.SettingName);
                    break;
                case "ColorString":
                    // The colour picker's hex value is taken from its DataContext, not from a Text
                    // property.
                    string hexColor = (this.ValueFrameworkElement as Pellalix.Designer.CommonControls.ColorPickerControl).DataContext as string;
                    SetString(hexColor, this.SettingName);
                    break;
                case "Double":
                    // ContentText is the numeric control's displayed text. It is parsed in
                    // SetDouble, so formatting must parse under the current culture.
                    SetDouble((this.ValueFrameworkElement as Telerik.Windows.Controls.RadNumericUpDown).ContentText, this.SettingName);
                    break;
                case "DoubleFromTextBox":
                    SetDouble((this.ValueFrameworkElement as TextBox).Text, this.SettingName);
                    break;
                case "NullableFloat":
                    SetFloat((this.ValueFrameworkElement as Telerik.Windows.Controls.RadNumericUpDown).ContentText, this.SettingName);
                    break;
                case "IntFromTextBox":
                // Both int kinds are stored as int?, so unparsable text stores null even for
                // "IntFromTextBox".
                case "NullableIntFromTextBox":
                    SetInt((this.ValueFrameworkElement as TextBox).Text, this.SettingName);
                    break;
                case "Bool":
                case "NullableBool":
                    // An indeterminate checkbox gives IsChecked null, which is stored as a null
                    // bool?.
                    SetBool((this.ValueFrameworkElement as CheckBox).IsChecked, this.SettingName);
                    break;
                case "PellalixGridSelectionMode":
                    // Unboxing SelectedItem to a non-nullable enum throws when nothing is
                    // selected, so the combo box needs a selection before saving.
                    SetPellalixGridSelectionMode((PellalixGridSelectionMode)(this.ValueFrameworkElement as ComboBox).SelectedItem, this.SettingName);
                    break;
                case "PellalixGridLinesVisibility":
                    SetPellalixGridLinesVisibility((PellalixGridLinesVisibility)(this.ValueFrameworkElement as ComboBox).SelectedItem, this.SettingName);
                    break;
                case "ReportGridLengthType":
                    SetReportGridLengthType((ReportGridLengthType)(this.ValueFrameworkElement as ComboBox).SelectedItem, this.SettingName);
                    break;
                case "ReportGridLengthTypeForApp":
                    SetReportGridLengthType((ReportGridLengthType)(this.ValueFrameworkElement as ComboBox).SelectedItem, this.SettingName);
                    break;
                case "ColumnDisplayType":
                    SetColumnDisplayType((ColumnDisplayType)(this.ValueFrameworkElement as ComboBox).SelectedItem, this.SettingName);
                    break;
                case "ColumnSeperator":
                    SetColumnSeperator((ColumnSeperator)(this.ValueFrameworkElement as ComboBox).SelectedItem, this.SettingName);
                    break;
                case "AlternativeAxesMode":
                    SetAlternativeAxesMode((AlternativeAxesMode)(this.ValueFrameworkElement as ComboBox).SelectedItem, this.SettingName);
                    break;
            }
            // Re-reads after the write so the display reflects the engine, including values that
            // were not written, such as rejected double text.
            UpdateDefaultInfo();
        }

        /// <summary>
        /// Each enum setter writes under the same key parts that UpdateDefaultInfo reads, so a
        /// saved value is found again on the next refresh.
        /// </summary>
        private void SetPellalixGridSelectionMode(PellalixGridSelectionMode value, string settingsKey)
        {
            ((App)App.Current).MainShell.SetToSettingsEngine<PellalixGridSelectionMode>(value, this.SettingObjectType, ConfigType.EditorConfig, this.SettingEvalTag, settingsKey);
        }
        private void SetPellalixGridLinesVisibility(PellalixGridLinesVisibility value, string settingsKey)
        {
            ((App)App.Current).MainShell.SetToSettingsEngine<PellalixGridLinesVisibility>(value, this.SettingObjectType, ConfigType.EditorConfig, this.SettingEvalTag, settingsKey);
        }
        private void SetReportGridLengthType(ReportGridLengthType value, string settingsKey)
        {
            ((App)App.Current).MainShell.SetToSettingsEngine<ReportGridLengthType>(value, this.SettingObjectType, ConfigType.EditorConfig, this.SettingEvalTag, settingsKey);
        }
        private void SetColumnDisplayType(ColumnDisplayType value, string settingsKey)
        {
            ((App)App.Current).MainShell.SetToSettingsEngine<ColumnDisplayType>(value, this.SettingObjectType, ConfigType.EditorConfig, this.SettingEvalTag, settingsKey);
        }
        private void SetColumnSeperator(ColumnSeperator value, string settingsKey)
        {
            ((App)App.Current).MainShell.SetToSettingsEngine<ColumnSeperator>(value, this.SettingObjectType, ConfigType.EditorConfig, this.SettingEvalTag, settingsKey);
        }
        private void SetAlternativeAxesMode(AlternativeAxesMode value, string settingsKey)
        {
            ((App)App.Current).MainShell.SetToSettingsEngine<AlternativeAxesMode>(value, this.SettingObjectType, ConfigType.EditorConfig, this.SettingEvalTag, settingsKey);
        }
        /// <summary>
        /// Writes the value unchanged, null included.
        /// </summary>
        private void SetString(string value, string settingsKey)
        {
            ((App)App.Current).MainShell.SetToSettingsEngine<string>(value, this.SettingObjectType, ConfigType.EditorConfig, this.SettingEvalTag, settingsKey);
        }
        /// <summary>
        /// Parses with double.TryParse under the current culture. Empty, whitespace or unparsable
        /// text leaves val null, and then nothing is written, so the previous stored value stays.
        /// Example: "abc" changes nothing, while "2.5" stores 2.5 as double?.
        /// </summary>
        private void SetDouble(string contentText, string settingsKey)
        {
            double? val = null;
            if (!string.IsNullOrWhiteSpace(contentText))
            {
                if (double.TryParse(contentText, out var val1))
                {
                    val = val1;
                }
            }
            if (val != null)
            {
                ((App)App.Current).MainShell.SetToSettingsEngine<double?>(val, this.SettingObjectType, ConfigType.EditorConfig, this.SettingEvalTag, settingsKey);
            }
        }
        /// <summary>
        /// Unlike SetDouble, this always writes: empty or unparsable text stores null. The next
        /// read then finds a value that exists but is null, so Setting shows an empty string.
        /// </summary>
        private void SetFloat(string contentText, string settingsKey)
        {
            float? val = null;
            if (!string.IsNullOrWhiteSpace(contentText))
            {
                if (float.TryParse(contentText, out var val1))
                {
                    val = val1;
                }
            }
            ((App)App.Current).MainShell.SetToSettingsEngine<float?>(val, this.SettingObjectType, ConfigType.EditorConfig, this.SettingEvalTag, settingsKey);
        }
        /// <summary>
        /// Same shape as SetFloat. Example: "12" stores 12, while "12.5" fails int.TryParse and
        /// stores null.
        /// </summary>
        private void SetInt(string contentText, string settingsKey)
        {
            int? val = null;
            if (!string.IsNullOrWhiteSpace(contentText))
            {
                if (int.TryParse(contentText, out var val1))
                {
                    val = val1;
                }
            }
            ((App)App.Current).MainShell.SetToSettingsEngine<int?>(val, this.SettingObjectType, ConfigType.EditorConfig, this.SettingEvalTag, settingsKey);
        }
        /// <summary>
        /// Passes the checkbox state through, so null, true and false are all distinct stored
        /// values.
        /// </summary>
        private void SetBool(bool? isChecked, string settingsKey)
        {
            ((App)App.Current).MainShell.SetToSettingsEngine<bool?>(isChecked, this.SettingObjectType, ConfigType.EditorConfig, this.SettingEvalTag, settingsKey);
        }
        /// <summary>
        /// Order matters: the entry is removed and the display refreshed before listeners are told,
        /// so a handler reading Setting sees the cleared state.
        /// </summary>
        private void btnClearSettingAsDefault_Click(object sender, RoutedEventArgs e)
        {
            ClearSetting(this.SettingName);
            UpdateDefaultInfo();
            // The null check skips the raise when nothing is subscribed.
            if (SettingClearedCallback != null)
                SettingClearedCallback(this, this.SettingName);
        }
        /// <summary>
        /// Removes the entry for this key from the engine. A later read reports no value, which
        /// shows as "Not set".
        /// </summary>
        private void ClearSetting(string settingsKey)
        {
            ((App)App.Current).MainShell.ClearInSettingsEngine(this.SettingObjectType, ConfigType.EditorConfig, this.SettingEvalTag, settingsKey);
        }
        #endregion
    }
}
