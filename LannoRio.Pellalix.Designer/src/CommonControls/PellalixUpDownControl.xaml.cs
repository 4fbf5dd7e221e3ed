/*
 * Numeric up-down control built on Telerik's RadNumericUpDown that adds a short minimum and can
 * bind its Value two-way to a named property of any object. Setting Entity or SettingName reruns
 * OnTargetChanged, which creates the binding once both are present. MinValue reaches Minimum both
 * from its CLR setter and from the change callback. The Loaded handler reapplies the minimum while
 * keeping the value and the IsDirty flag of a VersionControlElement data context.
 */
using System.Windows;
using System.Windows.Data;
using LannoRio.Pellalix.Engine.General;
using Telerik.Windows.Controls;

namespace LannoRio.Pellalix.Designer.CommonControls
{
    /// <summary>
    /// Interaction logic for PellalixUpDownControl.xaml
    /// </summary>
    public partial class PellalixUpDownControl : RadNumericUpDown
    {
        public short MinValue
        {
            get { return (short)GetValue(MinValueProperty); }
            set
            {
                SetValue(MinValueProperty, value);
                // Markup and bindings write the property without going through this setter, so
                // MinValueChangedCallback also copies the new value into Minimum.
                this.Minimum = value;
            }
        }
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(short), typeof(PellalixUpDownControl),
                                                                     new PropertyMetadata((short)0, new PropertyChangedCallback(MinValueChangedCallback)));

        private static void MinValueChangedCallback(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            PellalixUpDownControl snc = o as PellalixUpDownControl;

            if (snc != null)
            {
                short minValue = (short)e.NewValue;
                snc.Minimum = minValue;
            }
        }

        public object Entity
        {
            get { return GetValue(EntityProperty); }
            set { SetValue(EntityProperty, value); }
        }
        public static readonly DependencyProperty EntityProperty = DependencyProperty.Register("Entity", typeof(object), typeof(PellalixUpDownControl),
                                                                   new PropertyMetadata(null, OnTargetChanged));

        public string SettingName
        {
            get { return (string)GetValue(SettingNameProperty); }
            set { SetValue(SettingNameProperty, value); }
        }
        public static readonly DependencyProperty SettingNameProperty = DependencyProperty.Register("SettingName", typeof(string), typeof(PellalixUpDownControl),
                                                                        new PropertyMetadata(null, OnTargetChanged));

        /// <summary>
        /// Value is bound to the property SettingName of Entity.
        /// </summary>
        private static void OnTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (PellalixUpDownControl)d;
            // Entity and SettingName may be set in either order. The binding is made when the
            // second one arrives and is replaced whenever either changes to a usable value.
            // Clearing one of them leaves the last binding in place.
            if (control.Entity != null && !string.IsNullOrEmpty(control.SettingName))
            {
                control.SetBinding(ValueProperty, new Binding(control.SettingName) { Source = control.Entity, Mode = BindingMode.TwoWay });
            }
        }

        public PellalixUpDownControl()
        {
            this.InitializeComponent();
        }

        private void RadNumericUpDown_Loaded(object sender, RoutedEventArgs e)
        {
            // The dirty flag is recorded before Value is reassigned below, because that write can
            // flow back into the data object through a two-way binding.
            bool isDirty = false;
            VersionControlElement dataContext = this.DataContext as VersionControlElement;
            if (dataContext != null)
            {
                isDirty = dataContext.IsDirty;
            }

            try
            {
                RadNumericUpDown radNumericUpDown = sender as RadNumericUpDown;
                if (radNumericUpDown != null)
                {
                    // Value is captured before MinValue is copied into Minimum and is assigned
                    // again afterwards, so the value held before loading is reasserted against the
                    // new minimum.
                    double? value = radNumericUpDown.Value;
                    radNumericUpDown.Minimum = this.MinValue;
                    radNumericUpDown.Value = value;
                }
            }
            finally
            {
                // This runs even if the block above throws. It puts the flag back to its recorded
                // value, so loading the control does not by itself change the element's dirty
                // state.
                if (dataContext != null && dataContext.IsDirty != isDirty)
                {
                    dataContext.IsDirty = isDirty;
                }
            }
        }
    }
}
