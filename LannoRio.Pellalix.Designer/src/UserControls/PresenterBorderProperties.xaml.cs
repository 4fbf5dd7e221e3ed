/*
 * Backs a property panel for the BorderPresenter held in the DataContext and follows the same flow
 * as the base presenter panel. On a DataContext change it resolves the report builder view model
 * by report ID from the main shell and falls back to the hosting window's DataContext. Its check
 * box handlers add or remove uniquely named dynamic properties. It also answers Telerik
 * drag-and-drop queries and accepts a drop only when the payload is a list of cell sections.
 */
using Pellalix.Common;
using Pellalix.Common.Utilities;
using LannoRio.Pellalix.Designer.Modules.ReportBuilder;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.DragDrop;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for PresenterBorderProperties.xaml
    /// </summary>
    public partial class PresenterBorderProperties : UserControl
    {
        #region VMs

        /// <summary>
        /// There is no default metadata, so the value is null until a BorderPresenter DataContext
        /// resolves it.
        /// </summary>
        public static readonly DependencyProperty PresenterContainerBuilderViewModelProperty = DependencyProperty.Register("PresenterContainerBuilderViewModel", typeof(PresenterContainerBuilderViewModel), typeof(PresenterBorderProperties), null);
        public PresenterContainerBuilderViewModel PresenterContainerBuilderViewModel
        {
            get { return (PresenterContainerBuilderViewModel)GetValue(PresenterContainerBuilderViewModelProperty); }
            set { SetValue(PresenterContainerBuilderViewModelProperty, value); }
        }

        #endregion VMs


        #region Constructors

        public PresenterBorderProperties()
        {
            InitializeComponent();

            // Fill the alignment choices
            cboHorizontalAlignment.ItemsSource = Utilities.EnumToStringList<HorizontalAlignment>();
            cboVerticalAlignment.ItemsSource = Utilities.EnumToStringList<VerticalAlignment>();
        }

        #endregion Constructors


        #region Event Handling

        #region Column Drag and Drop

        /// <summary>
        /// Sets QueryResult to true only when the payload's runtime type is List&lt;CellSection&gt;
        /// or derives from it; any other payload, including null, sets it to false and the drop is
        /// refused.
        /// </summary>
        private void Border_DropQuery(object sender, DragDropQueryEventArgs e)
        {
            // Allow attaching columns
            if (e.Options.Payload is List<CellSection>)
            {
                e.QueryResult = true;
                return;
            }

            // Otherwise, don't allow
            e.QueryResult = false;
        }

        #endregion Column Drag and Drop


        #region Dynamic Properties

        private void CheckBox_Checked(object sender, Tuple<string, string> propertyNameAndCaption)
        {
            BorderPresenter currentPresenter = this.DataContext as BorderPresenter;
            // The check box passes the name as Item1 and the caption as Item2; a blank name or a
            // name already present adds nothing, which keeps names unique.
            if (currentPresenter != null && !string.IsNullOrWhiteSpace(propertyNameAndCaption.Item1) && !currentPresenter.DynamicProperties.Any(x => x.Name == propertyNameAndCaption.Item1))
            {
                // New dynamic properties start with an empty string value.
                currentPresenter.DynamicProperties.Add(new LannoRio.Pellalix.Engine.General.DynamicProperty { Name = propertyNameAndCaption.Item1, Caption = propertyNameAndCaption.Item2, Value = string.Empty});
            }
        }

        private void CheckBox_Unchecked(object sender, string propertyName)
        {
            BorderPresenter currentPresenter = this.DataContext as BorderPresenter;
            if (currentPresenter != null && !string.IsNullOrWhiteSpace(propertyName))
            {
                // SingleOrDefault throws when more than one entry has this name and returns null
                // when none does, in which case nothing is removed.
                var foundDynamicProperty = currentPresenter.DynamicProperties.SingleOrDefault(x => x.Name == propertyName);
                if (foundDynamicProperty != null)
                {
                    currentPresenter.DynamicProperties.Remove(foundDynamicProperty);
                }
            }
        }

        #endregion Dynamic Properties


        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // If the datacontext is changing, find the builder view model for its report

            BorderPresenter currentPresenter = this.DataContext as BorderPresenter;
            // Returns early for a null DataContext or one that is not a BorderPresenter, and
            // leaves any earlier view model in place.
            if (currentPresenter == null)
            {
                return;
            }

            // Looks up the view model that the main shell holds for this presenter's report
            // definition ID.
            PresenterContainerBuilderViewModel = (Application.Current as App).MainShell.GetReportBuilderViewModel(currentPresenter.ReportDefinitionReference.ID);

            // Used when the shell has no view model: the parent window's DataContext is taken if
            // it is a PresenterContainerBuilderViewModel, and otherwise the property stays null.
            if (PresenterContainerBuilderViewModel == null)
            {
                Window parentWindow = Window.GetWindow(this);
                if (parentWindow != null)
                {
                    PresenterContainerBuilderViewModel = parentWindow.DataContext as PresenterContainerBuilderViewModel;
                }
            }
        }

        #endregion Event Handling
    }
}
