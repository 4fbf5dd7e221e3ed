/*
 * Edits the general settings of an image slider presenter that arrives as the DataContext. The
 * constructor fills the option combo boxes, and tags are loaded from the file service when the
 * presenter's source type is FileService. The presenter's comma-separated Tag string and the
 * multi-select cboTags are kept in step: Tag flows in through RefreshComboBoxSelection on a
 * DataContext change and back out through cboTags_SelectionChanged, which rebuilds it from the
 * selection. Check box handlers add or remove the TemplateType and Tags entries in
 * DynamicProperties, and a query result callback feeds translated column names to the two date
 * column selectors.
 */
using Pellalix.Common.Utilities;
using Pellalix.Designer.Providers.FileService;
using LannoRio.Pellalix.Designer.ValueConverters;
using LannoRio.Pellalix.Designer.Modules.ReportBuilder;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.ReportDefinition.Common;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.Result;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace LannoRio.Pellalix.Designer.UserControls
{
    /// <summary>
    /// Interaction logic for ImageSliderPropertiesGeneral.xaml
    /// </summary>
    public partial class ImageSliderPropertiesGeneral : UserControl
    {
        /// <summary>
        /// Built once in the constructor from the shell's client and used only to fetch the tag
        /// list.
        /// </summary>
        private readonly FileServiceProvider fileServiceProvider;
        public PresenterContainerBuilderViewModel PresenterContainerBuilderViewModel
        {
            get { return (PresenterContainerBuilderViewModel)GetValue(PresenterContainerBuilderViewModelProperty); }
            set { SetValue(PresenterContainerBuilderViewModelProperty, value); }
        }

        // Using a DependencyProperty as the backing store for PresenterContainerBuilderViewModel.
        public static readonly DependencyProperty PresenterContainerBuilderViewModelProperty =
            DependencyProperty.Register("PresenterContainerBuilderViewModel", typeof(PresenterContainerBuilderViewModel), typeof(ImageSliderPropertiesGeneral), new PropertyMetadata(null));
        /// <summary>
        /// Items source of cboTags: the service's tags plus any tag named in the presenter's Tag
        /// that the service does not return.
        /// </summary>
        private List<string> availableTagsFromFileService = new List<string>();
        /// <summary>
        /// Tags parsed from the presenter's Tag each time the selection is rebuilt.
        /// </summary>
        private List<string> selectedTags = new List<string>();

        public ImageSliderPropertiesGeneral()
        {
            InitializeComponent();

            // Casts Application.Current to App, so the control expects to run inside that
            // application with MainShell already set.
            this.fileServiceProvider = new FileServiceProvider((Application.Current as App).MainShell.PellalixClient);

            this.cboTransitionEffect.ItemsSource = Utilities.EnumToList<ImageSliderTransitionEffect>();
            // The Embedded source type is left out of the choices, matched by its enum name.
            this.cboDefaultSourcetype.ItemsSource = Utilities.EnumToList<GraphicSourceType>().Where(x => !x.ToString().Equals("Embedded"));
            this.cboImageSizing.ItemsSource = Utilities.EnumToList<ImageSizing>();
            this.cboImageSize.ItemsSource = Utilities.EnumToList<ImageSize>();
            // Only these six template types are offered.
            this.cboTemplateType.ItemsSource = Utilities.EnumToList<OperationsTemplateType>()
                .Where(x => x == OperationsTemplateType.Default || x == OperationsTemplateType.Cards || x == OperationsTemplateType.BusinessProcesses || x == OperationsTemplateType.BusinessProcessesTimer || x == OperationsTemplateType.BusinessProcessesHtml || x == OperationsTemplateType.Gallery);
        }
        
        [SuppressMessage("Style", "IDE0060:Onbruikte parameter verwijderen", Justification = "<In behandeling>")]
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Tags are loaded before the selection is rebuilt, so every tag in Tag is already an
            // item of cboTags when it is selected.
            this.GetTagsIfFileServiceSource();

            if (this.DataContext is ImageSliderPresenter && (this.DataContext as ImageSliderPresenter).SourceType == GraphicSourceType.FileService)
            {
                // Rebuilding the selection raises cboTags_SelectionChanged, which writes Tag back.
                // The report's IsDirty is saved here and restored afterwards, so any change to it
                // while the selection is rebuilt is undone.
                bool wasReportDirty = false;
                var report = Shell.GetReport();
                if (report != null)
                    wasReportDirty = report.IsDirty;

                this.RefreshComboBoxSelection();

                if (report != null)
                    report.IsDirty = wasReportDirty;
            }
        }
        private void RefreshComboBoxSelection()
        {
            // Example: Tag "b, a,,c " gives b, a, c, with empty parts dropped. The list is taken
            // before the clear, so it survives even if clearing the selection rewrites Tag through
            // cboTags_SelectionChanged.
            this.selectedTags = new List<string>((this.DataContext as ImageSliderPresenter).Tag.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0));
            cboTags.SelectedItems.Clear();

            foreach (var tag in this.selectedTags)
            {
                this.cboTags.SelectedItems.Add(tag);
            }
        }
        private void GetTagsIfFileServiceSource()
        {

            if (this.DataContext is ImageSliderPresenter && (this.DataContext as ImageSliderPresenter).SourceType == GraphicSourceType.FileService)
            {

                // Example: service tags x, blank, a become a, x; with Tag "x, z" the list ends as
                // a, x, z, because presenter tags unknown to the service follow the sorted ones.
                this.availableTagsFromFileService = this.fileServiceProvider.GetTags().Where(x => !string.IsNullOrWhiteSpace(x)).OrderBy(x => x).ToList();
                var presenterTags = ((this.DataContext as ImageSliderPresenter).Tag ?? string.Empty).Split(',').Select(s => s.Trim()).Where(s => s.Length > 0);

                foreach (var presenterTag in presenterTags)
                {
                    // When no service tag equals that part of the Tag string, the part is appended
                    // to the list behind cboTags.
                    if (!this.availableTagsFromFileService.Contains(presenterTag))
                        this.availableTagsFromFileService.Add(presenterTag);
                }

                this.cboTags.ItemsSource = this.availableTagsFromFileService;

            }
        }

        
        [SuppressMessage("Style", "IDE0060:Onbruikte parameter verwijderen", Justification = "<In behandeling>")]
        private void cboDefaultSourcetype_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reloads the tags on a source type change; nothing happens unless the presenter's
            // SourceType is FileService.
            this.GetTagsIfFileServiceSource();
        }

        private void CheckBox_Checked_TemplateType(object sender, RoutedEventArgs e)
        {
            var lds = this.DataContext as ImageSliderPresenter;
            if (lds != null)
            {
                // Adds an empty TemplateType dynamic property only if none exists, so checking the
                // box again does not add a duplicate.
                if (!lds.DynamicProperties.Any(x => x.Name == "TemplateType"))
                    lds.DynamicProperties.Add(new DynamicProperty() { Name = "TemplateType", Caption = "TemplateType", Value = string.Empty });
            }
        }

        private void CheckBox_Unchecked_TemplateType(object sender, RoutedEventArgs e)
        {
            var lds = this.DataContext as ImageSliderPresenter;
            if (lds != null)
            {
                // SingleOrDefault throws if more than one TemplateType entry exists; the checked
                // handler never adds a second one.
                var dp = lds.DynamicProperties.SingleOrDefault(x => x.Name == "TemplateType");
                if (dp != null)
                    lds.DynamicProperties.Remove(dp);
            }
        }

        private void CheckBox_Checked_Tags(object sender, RoutedEventArgs e)
        {
            var lds = this.DataContext as ImageSliderPresenter;
            if (lds != null)
            {
                // Same rule as for TemplateType, applied to a dynamic property named Tags.
                if (!lds.DynamicProperties.Any(x => x.Name == "Tags"))
                    lds.DynamicProperties.Add(new DynamicProperty() { Name = "Tags", Caption = "Tags", Value = string.Empty });
            }
        }

        private void CheckBox_Unchecked_Tags(object sender, RoutedEventArgs e)
        {
            var lds = this.DataContext as ImageSliderPresenter;
            if (lds != null)
            {
                var dp = lds.DynamicProperties.SingleOrDefault(x => x.Name == "Tags");
                if (dp != null)
                    lds.DynamicProperties.Remove(dp);
            }
        }

        private void QueryResultControl_QueryResultChangedCallback(object sender, QueryResult queryResult)
        {
            // Each column entry's value is replaced by its translation through TranslateConverter.
            // The same collection is then given to both the from-date and the to-date column
            // selectors.
            var columnList = QueryResult.BuildColumnListFromQueryResult(queryResult, false, false, false);
            var translateConverter = new TranslateConverter();
            foreach (var kvp in columnList)
            {
                columnList[kvp.Key] = (string)translateConverter.Convert(kvp.Value, null, null, null);
            }

            this.qcsFromDate.QueryColumns = columnList;

            this.qcsToDate.QueryColumns = columnList;
        }

        private void cboTags_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.DataContext is ImageSliderPresenter)
            {
                StringBuilder sb = new();

                // Selected tags are sorted and joined with ", ". Selecting c and then a yields Tag
                // "a, c", and an empty selection yields an empty string.
                foreach (var selectedItem in this.cboTags.SelectedItems.Cast<string>().OrderBy(x => x))
                {
                    if (sb.Length > 0)
                        sb.Append(", ");

                    sb.Append(selectedItem.ToString());
                }

                (this.DataContext as ImageSliderPresenter).Tag = sb.ToString();
            }
        }
    }
}
