using LannoRio.Pellalix.Designer.Modules.ReportBuilder;
using LannoRio.Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using Pellalix.Common;
using System.Windows;

namespace LannoRio.Pellalix.Designer.Modules.TileTemplateBuilder
{
    /// <summary>
    /// Editor view model of one tile template. The template has no query of its own: it is
    /// previewed with the data of a report that uses it, the ReportDefinitionReference.
    /// </summary>
    public class TileTemplateBuilderViewModel : PresenterContainerBuilderViewModel
    {
        private readonly TileTemplate _tileTemplateDefinition;
        private Report _reportDefinitionReference;
        private ReportBuilderViewModel _reportBuilderViewModel;

        public TileTemplateBuilderViewModel(FrameworkDbProvider provider, TileTemplate tileTemplate) : base(provider)
        {
            _tileTemplateDefinition = tileTemplate;
        }

        public TileTemplate TileTemplateDefinition
        {
            get { return _tileTemplateDefinition; }
        }

        public override PresenterContainer PresenterContainer
        {
            get { return TileTemplateDefinition; }
        }

        public override Report DataReport
        {
            get { return ReportDefinitionReference; }
        }

        /// <summary>
        /// The report the template is previewed with. A new report drops the old result and
        /// builder and is handed to the template's presenters.
        /// </summary>
        public Report ReportDefinitionReference
        {
            get { return _reportDefinitionReference; }
            set
            {
                if (_reportDefinitionReference != value)
                {
                    _reportDefinitionReference = value;
                    _reportBuilderViewModel = null;
                    QueryResult = null;
                    SetPresenterReferences();
                    RaisePropertyChanged("ReportDefinitionReference");
                    RaisePropertyChanged("Query");
                }
            }
        }

        /// <summary>
        /// The builder of the report the template is previewed with: that report's open editor
        /// when there is one, else the one builder of it that this template keeps, so that its
        /// result stays for every editor that asks; null without a report.
        /// </summary>
        public ReportBuilderViewModel GetReportBuilderViewModel()
        {
            if (ReportDefinitionReference == null)
            {
                return null;
            }
            return (Application.Current as App).MainShell.GetReportBuilderViewModel(ReportDefinitionReference.ID)
                ?? (_reportBuilderViewModel ??= new ReportBuilderViewModel(FrameworkDbProvider, ReportDefinitionReference));
        }

        /// <summary>
        /// Runs the query of the report the template is previewed with, on that report's builder,
        /// and takes its result.
        /// </summary>
        public void DoExecuteQuery()
        {
            ReportBuilderViewModel reportViewModel = GetReportBuilderViewModel();
            if (reportViewModel != null)
            {
                reportViewModel.DoExecuteQuery(-1);
                QueryResult = reportViewModel.QueryResult;
            }
        }

        /// <summary>
        /// Drops the background image or the preview report when it is the deleted element.
        /// </summary>
        public void DeleteElementReference(PellalixEntityType type, string id)
        {
            if (ReportDefinitionReference != null && ReportDefinitionReference.ID == id)
            {
                ReportDefinitionReference = null;
            }
            if (IsDatabaseImage(TileTemplateDefinition.BackgroundImage, id))
            {
                TileTemplateDefinition.BackgroundImage = null;
                DirtyReason = "Removed the references to the deleted " + type + " with ID '" + id + "'";
            }
        }

        /// <summary>
        /// Points the background image or the preview report with this ID at element instead.
        /// </summary>
        public void ChangeElementReference(string id, IPellalixBaseElement element)
        {
            if (ReportDefinitionReference != null && ReportDefinitionReference.ID == id && element is Report)
            {
                ReportDefinitionReference = element as Report;
            }
            if (IsDatabaseImage(TileTemplateDefinition.BackgroundImage, id))
            {
                TileTemplateDefinition.BackgroundImage.Source = element.ID;
                DirtyReason = "Replaced the references to '" + id + "' with " + element.EntityType + " '" + element.Name + "' (" + element.ID + ")";
            }
        }
    }
}
