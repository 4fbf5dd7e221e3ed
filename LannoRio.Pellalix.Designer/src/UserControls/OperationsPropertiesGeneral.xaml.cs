/*
 * Property panel for an operations presenter that ties two multi-select combo boxes to the
 * presenter's comma-separated Tags and TemplateTypes strings. When the data context changes, it
 * loads tag choices from the file service, adds any stored tags the service lacks, and then
 * selects the stored entries without changing the report's dirty flag. When the user changes a
 * selection, the sorted selection is joined with ", " and written back; template types are stored
 * as their numeric enum values. Two pairs of checkbox handlers add or remove a named dynamic
 * property on the presenter.
 */
using Pellalix.Common.Utilities;
using Pellalix.Designer.Providers.FileService;
using LannoRio.Pellalix.Designer.Common;
using LannoRio.Pellalix.Designer.Modules.ReportBuilder;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for OperationsPropertiesGeneral.xaml
    /// </summary>
    public partial class OperationsPropertiesGeneral : UserControl
    {
        /// <summary>
        /// Built once in the constructor from the application's shell client and used on each data
        /// context change to fetch the available tags.
        /// </summary>
        private FileServiceProvider fileServiceProvider;
        /// <summary>
        /// Items source of cboTags: the file service tags plus any stored tags the service did not
        /// return, rebuilt on each data context change.
        /// </summary>
        List<string> availableTagsFromFileService = new List<string>();
        /// <summary>
        /// Hold the parsed stored values from the last RefreshComboBoxSelections, tags here and
        /// template type strings below.
        /// </summary>
        List<string> selectedTags = new List<string>();
        List<string> selectedTemplateTypes = new List<string>();

        public static readonly DependencyProperty PresenterContainerBuilderViewModelProperty =
            DependencyProperty.Register("PresenterContainerBuilderViewModel", typeof(PresenterContainerBuilderViewModel), typeof(OperationsPropertiesGeneral));

        public PresenterContainerBuilderViewModel PresenterContainerBuilderViewModel
        {
            get { return (PresenterContainerBuilderViewModel)GetValue(PresenterContainerBuilderViewModelProperty); }
            set { SetValue(PresenterContainerBuilderViewModelProperty, value); }
        }

        public OperationsPropertiesGeneral()
        {
            InitializeComponent();

            // Application.Current is cast to App, so the control expects to run inside that
            // application with its MainShell already set.
            this.fileServiceProvider = new FileServiceProvider((System.Windows.Application.Current as App).MainShell.PellalixClient);

            // Only seven enum members are offered, sorted by their underlying numeric value, since
            // OrderBy on an enum compares those values.
            this.cboTemplateTypes.ItemsSource = global::Pellalix.Common.Utilities.Utilities
                .EnumToList<OperationsTemplateType>()
                .Where(x => x == OperationsTemplateType.Document_History
                         || x == OperationsTemplateType.Document_Metadata_Search
                         || x == OperationsTemplateType.Document_File_Summary
                         || x == OperationsTemplateType.Document_Form_View
                         || x == OperationsTemplateType.Document_Folder
                         || x == OperationsTemplateType.Document_Gallery
                         || x == OperationsTemplateType.Document_Gallery_Detail)
                .OrderBy(x => x);
        }
        private void CheckBox_Checked_TemplateType(object sender, RoutedEventArgs e)
        {
            var presenter = this.DataContext as OperationsPresenter;

            if (presenter != null)
            {
                // The check keeps the name unique. The unchecked handler relies on this, because
                // SingleOrDefault throws when two entries match.
                if (!presenter.DynamicProperties.Any(x => x.Name == "TemplateType"))
                {
                    presenter.DynamicProperties.Add(new DynamicProperty
                    {
                        Name = "TemplateType",
                        Caption = "TemplateType",
                        Value = string.Empty
                    });
                }
            }
        }

        private void CheckBox_Unchecked_TemplateType(object sender, RoutedEventArgs e)
        {
            var presenter = this.DataContext as OperationsPresenter;

            if (presenter != null)
            {
                var dynProp = presenter.DynamicProperties.SingleOrDefault(x => x.Name == "TemplateType");

                if (dynProp != null)
                {
                    presenter.DynamicProperties.Remove(dynProp);
                }
            }
        }

        private void CheckBox_Checked_Tags(object sender, RoutedEventArgs e)
        {
            var presenter = this.DataContext as OperationsPresenter;

            if (presenter != null)
            {
                // Same pattern as the template type pair, for a dynamic property named Tags.
                if (!presenter.DynamicProperties.Any(x => x.Name == "Tags"))
                {
                    presenter.DynamicProperties.Add(new DynamicProperty
                    {
                        Name = "Tags",
                        Caption = "Tags",
                        Value = string.Empty
                    });
                }
            }
        }

        private void CheckBox_Unchecked_Tags(object sender, RoutedEventArgs e)
        {
            var presenter = this.DataContext as OperationsPresenter;

            if (presenter != null)
            {
                var dynProp = presenter.DynamicProperties.SingleOrDefault(x => x.Name == "Tags");

                if (dynProp != null)
                {
                    presenter.DynamicProperties.Remove(dynProp);
                }
            }
        }

        private void cboTags_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.DataContext is OperationsPresenter)
            {
                var sb = new StringBuilder();
                // Example: selecting "red" and then "blue" stores "blue, red"; an empty selection
                // stores an empty string.
                foreach (var item in cboTags.SelectedItems.Cast<string>().OrderBy(x => x))
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(", ");
                    }

                    sb.Append(item.ToString());
                }

                (this.DataContext as OperationsPresenter).Tags = sb.ToString();
            }
        }
        private void cboTemplateTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.DataContext is OperationsPresenter)
            {
                var sb = new StringBuilder();
                // The selected items are enum values unboxed as int, so the stored text is
                // numeric: members with values 5 and 2 become "2, 5".
                foreach (var item in cboTemplateTypes.SelectedItems.Cast<int>().OrderBy(x => x))
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(", ");
                    }

                    sb.Append(item.ToString());
                }

                (this.DataContext as OperationsPresenter).TemplateTypes = sb.ToString();
            }
        }
        private void me_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs before the presenter check because it does its own check, and it must fill the
            // tag items before RefreshComboBoxSelections selects them.
            GetTagsFromFileServiceSource();

            if (this.DataContext is OperationsPresenter)
            {
                // The dirty flag is saved and restored around the refresh because selecting items
                // raises the SelectionChanged handlers, which assign Tags and TemplateTypes on the
                // presenter; loading a presenter leaves the flag as it was.
                var isDirty = false;

                var report = Shell.GetReport();

                if (report != null)
                {
                    isDirty = report.IsDirty;
                }

                RefreshComboBoxSelections();

                if (report != null)
                {
                    report.IsDirty = isDirty;
                }
            }
        }

        private void RefreshComboBoxSelections()
        {
            // Blank entries, such as the one an empty Tags string splits into, are skipped.
            this.selectedTags = (this.DataContext as OperationsPresenter).Tags.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
            // Each value list is parsed before its selection is cleared, because clearing and
            // re-adding items can raise the SelectionChanged handlers, which overwrite the
            // presenter string from the partial selection.
            this.cboTags.SelectedItems.Clear();
            foreach (var s in this.selectedTags)
            {
                this.cboTags.SelectedItems.Add(s);
            }

            this.selectedTemplateTypes = (this.DataContext as OperationsPresenter).TemplateTypes.Split(',').Select(s => s.Trim()).ToList();
            this.cboTemplateTypes.SelectedItems.Clear();
            foreach (var s in this.selectedTemplateTypes)
            {
                // Blank and non-numeric entries are skipped, so "2, x, 5" selects the members with
                // values 2 and 5.
                if (!string.IsNullOrWhiteSpace(s) && int.TryParse(s, out var op))
                {
                    var op2 = (OperationsTemplateType)op;
                    this.cboTemplateTypes.SelectedItems.Add(op2);
                }
            }
        }

        private void GetTagsFromFileServiceSource()
        {
            if (this.DataContext is OperationsPresenter)
            {
                // Service tags are sorted, but the stored tags appended below follow them in their
                // stored order: service "red" and "blue" with stored "green, red" give blue, red,
                // green.
                this.availableTagsFromFileService = this.fileServiceProvider.GetTags()
                                               .Where(x => !string.IsNullOrWhiteSpace(x))
                                               .OrderBy(x => x).ToList();

                // Compares each non-blank stored tag with each single tag, and appends any stored
                // tag that the file service did not return.
                foreach (var storedTag in (this.DataContext as OperationsPresenter).Tags.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0))
                {
                    if (!this.availableTagsFromFileService.Contains(storedTag))
                    {
                        this.availableTagsFromFileService.Add(storedTag);
                    }
                }

                // Bound after the stored tags are added, since a plain list raises no change
                // notification.
                this.cboTags.ItemsSource = this.availableTagsFromFileService;
            }
        }
    }
}
