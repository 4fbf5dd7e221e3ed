/*
 * Backs a property panel for the presenter held in the DataContext. When the DataContext changes
 * to a BasePresenter, the control finds the report builder view model for that presenter's report,
 * first through the application's main shell by report ID and then through the hosting window's
 * DataContext. Two check box handlers add or remove a named dynamic property on the presenter and
 * keep names unique. The TextStyleInUse dependency property keeps TextStyleNotInUse equal to its
 * negation, so bindings can use either sense.
 */
using Pellalix.Common;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using Pellalix.Common.Utilities;
using System;
using LannoRio.Pellalix.Designer.Modules.ReportBuilder;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using LannoRio.Pellalix.Engine.ReportDefinition;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for PresenterBaseProperties.xaml
    /// </summary>
    public partial class PresenterBaseProperties : UserControl
    {

        /// <summary>
        /// Defaults to false, which matches the true default of TextStyleNotInUse, so the pair is
        /// consistent before any change fires the callback.
        /// </summary>
        public static readonly DependencyProperty TextStyleInUseProperty = DependencyProperty.Register(
            "TextStyleInUse", 
            typeof(bool), 
            typeof(PresenterBaseProperties),
            new PropertyMetadata(false, TextStyleInUsePropertyChangedCallback));

        public bool TextStyleInUse
        {
            get
            {
                return (bool)GetValue(TextStyleInUseProperty);
            }
            set
            {
                SetValue(TextStyleInUseProperty, value);
            }
        }

        /// <summary>
        /// Runs on every change of the effective value, including changes made by bindings that
        /// bypass the CLR setter, and writes the negated value; for example, setting TextStyleInUse
        /// to true leaves TextStyleNotInUse false.
        /// </summary>
        private static void TextStyleInUsePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) 
        {
            PresenterBaseProperties owner = d as PresenterBaseProperties;
            if (owner != null) 
            {
                owner.TextStyleNotInUse = !owner.TextStyleInUse;
            }
        }

        public static readonly DependencyProperty TextStyleNotInUseProperty = DependencyProperty.Register(
            "TextStyleNotInUse", 
            typeof(bool),
            typeof(PresenterBaseProperties), 
            new PropertyMetadata(true));

        public bool TextStyleNotInUse
        {
            get { return (bool)GetValue(TextStyleNotInUseProperty); }
            set { SetValue(TextStyleNotInUseProperty, value); }
        }

        /// <summary>
        /// Registered with null metadata, so the value is null until the DataContext handler
        /// resolves a view model.
        /// </summary>
        public static readonly DependencyProperty PresenterContainerBuilderViewModelProperty = DependencyProperty.Register("PresenterContainerBuilderViewModel", typeof(PresenterContainerBuilderViewModel), typeof(PresenterBaseProperties), null);
        public PresenterContainerBuilderViewModel PresenterContainerBuilderViewModel
        {
            get { return (PresenterContainerBuilderViewModel)GetValue(PresenterContainerBuilderViewModelProperty); }
            set { SetValue(PresenterContainerBuilderViewModelProperty, value); }
        }



        #region Constructors

        public PresenterBaseProperties()
        {
            // The combo boxes are created by InitializeComponent, so it must run before their
            // ItemsSource is assigned.
            InitializeComponent();
            
            // Fill the alignment choices
            cboHorizontalAlignment.ItemsSource = Utilities.EnumToStringList<HorizontalAlignment>();
            cboVerticalAlignment.ItemsSource = Utilities.EnumToStringList<VerticalAlignment>();
        }

        #endregion Constructors


        #region Event Handling

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // If the datacontext is changing, find the builder view model for its report

            BasePresenter currentPresenter = this.DataContext as BasePresenter;
            // A DataContext that is null or is not a BasePresenter leaves the view model that was
            // resolved earlier in place.
            if (currentPresenter == null)
            {
                return;
            }

            PresenterContainerBuilderViewModel = (Application.Current as App).MainShell.GetReportBuilderViewModel(currentPresenter.ReportDefinitionReference.ID);

            // When the shell has no view model for that report, fall back to the DataContext of
            // the window hosting this control; if that is not a
            // PresenterContainerBuilderViewModel, the property stays null.
            if (PresenterContainerBuilderViewModel == null)
            {
                Window parentWindow = Window.GetWindow(this);
                if (parentWindow != null) 
                {
                    PresenterContainerBuilderViewModel = parentWindow.DataContext as PresenterContainerBuilderViewModel;
                }
            }
        }


        private void CheckBox_Checked(object sender, Tuple<string,string> propertyNameAndCaption)
        {
            // Checking the checkbox adds the dynamic property indicated by the tag
            BasePresenter currentPresenter = this.DataContext as BasePresenter;
            // Item1 is the name and Item2 the caption; nothing is added for a blank name or for a
            // name that is already present, so checking the box again never creates a duplicate.
            if (currentPresenter != null && !string.IsNullOrWhiteSpace(propertyNameAndCaption.Item1) && !currentPresenter.DynamicProperties.Any(x => x.Name == propertyNameAndCaption.Item1))
            {
                currentPresenter.DynamicProperties.Add(new LannoRio.Pellalix.Engine.General.DynamicProperty { Name = propertyNameAndCaption.Item1, Caption = propertyNameAndCaption.Item2, Value = string.Empty});
            }
        }

        private void CheckBox_Unchecked(object sender, string propertyName)
        {
            // Unchecking the checkbox removes the dynamic property indicated by the tag
            BasePresenter currentPresenter = this.DataContext as BasePresenter;
            if (currentPresenter != null && !string.IsNullOrWhiteSpace(propertyName))
            {
                // SingleOrDefault throws if two entries share the name, and CheckBox_Checked keeps
                // the names it adds unique; a name that is not found yields null, and nothing is
                // removed.
                var foundDynamicProperty = currentPresenter.DynamicProperties.SingleOrDefault(x => x.Name == propertyName);
                if (foundDynamicProperty != null)
                {
                    currentPresenter.DynamicProperties.Remove(foundDynamicProperty);
                }
            }
        }

        #endregion Event Handling

    }
}
