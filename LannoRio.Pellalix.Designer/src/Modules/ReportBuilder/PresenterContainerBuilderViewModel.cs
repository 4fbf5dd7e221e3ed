using LannoRio.Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using LannoRio.Pellalix.Engine.Result;
using Pellalix.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

namespace LannoRio.Pellalix.Designer.Modules.ReportBuilder
{
    /// <summary>
    /// Base of the editors of a presenter container, a report or a tile template: the structure
    /// tree of its columns, rows and layers of regions, the report whose query feeds its
    /// presenters, the result of that query, and the read-only state of system elements.
    /// </summary>
    public abstract class PresenterContainerBuilderViewModel : BaseViewModel
    {
        private QueryResult _queryResult;
        private ObservableCollection<ReportStructureElement> _structureElements;

        protected PresenterContainerBuilderViewModel(FrameworkDbProvider provider)
        {
            FrameworkDbProvider = provider;
        }

        /// <summary>
        /// The edited container.
        /// </summary>
        public abstract PresenterContainer PresenterContainer { get; }

        /// <summary>
        /// The report whose query the presenters show: the edited report itself, or the report a
        /// tile template is previewed with. Null when there is none.
        /// </summary>
        public abstract Report DataReport { get; }

        public override string ID
        {
            get { return PresenterContainer.ID; }
        }

        public override IPellalixBaseElement PellalixBaseElement
        {
            get { return PresenterContainer as IPellalixBaseElement; }
        }

        /// <summary>
        /// The query of DataReport, or null.
        /// </summary>
        public CommonQueryDefinition Query
        {
            get { return DataReport?.Query; }
        }

        /// <summary>
        /// The last result of the query; null until the query has run.
        /// </summary>
        public QueryResult QueryResult
        {
            get { return _queryResult; }
            set
            {
                if (_queryResult != value)
                {
                    _queryResult = value;
                    RaisePropertyChanged("QueryResult");
                }
            }
        }

        /// <summary>
        /// True only when the container is a system element and the main shell does not allow
        /// editing system elements.
        /// </summary>
        public bool IsSystemElementAndReadOnly
        {
            get { return PresenterContainer.IsSystemElement && !(Application.Current as App).MainShell.AllowEditSystemElements; }
        }

        /// <summary>
        /// The top nodes of the structure tree, built on first read.
        /// </summary>
        public ObservableCollection<ReportStructureElement> StructureElements
        {
            get
            {
                if (_structureElements == null)
                {
                    _structureElements = new ObservableCollection<ReportStructureElement>();
                    AddStructureElements(_structureElements);
                }
                return _structureElements;
            }
        }

        /// <summary>
        /// Tells the container and the views that the layout changed outside a property of the
        /// container, e.g. when regions were moved; the container is marked dirty.
        /// </summary>
        public void RaiseReportDefinitionChanged()
        {
            PresenterContainer.RaisePropertyChanged("Regions");
            RaisePropertyChanged("PresenterContainer");
        }

        /// <summary>
        /// The presenter classes a new region can show.
        /// </summary>
        public static List<Type> PresenterTypes
        {
            get { return typeof(BasePresenter).Assembly.GetTypes().Where(x => x.IsSubclassOf(typeof(BasePresenter)) && !x.IsAbstract && x.GetConstructor(Type.EmptyTypes) != null).OrderBy(x => x.Name).ToList(); }
        }

        /// <summary>
        /// Adds an empty layer numbered after the last one.
        /// </summary>
        public Layer AddLayer()
        {
            ReportStructureElement regions = StructureElements.First(x => x.Type == ReportStructureElement.ReportStructureType.REGIONS);
            int layerNo = regions.Items.OfType<Layer>().Select(x => x.LayerNo + 1).DefaultIfEmpty(0).Max();
            Layer layer = new Layer { LayerNo = layerNo, Report = PresenterContainer };
            regions.Items.Add(layer);
            return layer;
        }

        /// <summary>
        /// Adds a region with a new presenter of presenterType to the layer, and so to the
        /// container, in its first row and column.
        /// </summary>
        public ReportRegion AddRegion(Layer layer, Type presenterType)
        {
            BasePresenter presenter = (BasePresenter)Activator.CreateInstance(presenterType);
            presenter.ReportDefinitionReference = DataReport;
            presenter.BelongsToTileTemplate = PresenterContainer is TileTemplate;
            ReportRegion region = new ReportRegion { Caption = presenterType.Name, Presenter = presenter };
            region.ResetLayerNo(layer.LayerNo);
            region.ResetLayerCaption(layer.Caption);
            layer.Items.Add(region);
            RaiseReportDefinitionChanged();
            return region;
        }

        /// <summary>
        /// Removes the region from its layer and so from the container.
        /// </summary>
        public void RemoveRegion(ReportRegion region)
        {
            ReportStructureElement regions = StructureElements.First(x => x.Type == ReportStructureElement.ReportStructureType.REGIONS);
            foreach (Layer layer in regions.Items.OfType<Layer>().Where(x => x.Items.Contains(region)))
            {
                layer.Items.Remove(region);
            }
            RaiseReportDefinitionChanged();
        }

        /// <summary>
        /// Adds the nodes of the container: its properties, columns, rows and regions by layer.
        /// Reports add their own nodes after these.
        /// </summary>
        protected virtual void AddStructureElements(ObservableCollection<ReportStructureElement> elements)
        {
            elements.Add(new ReportStructureElement { ID = "PROPERTIES", Caption = "Properties", Type = ReportStructureElement.ReportStructureType.PROPERTIES });
            elements.Add(CreateGridElement(ItemTypes.Columns));
            elements.Add(CreateGridElement(ItemTypes.Rows));

            ReportStructureElement regions = new ReportStructureElement { ID = "REGIONS", Caption = "Regions", Type = ReportStructureElement.ReportStructureType.REGIONS };
            foreach (var group in PresenterContainer.Regions.GroupBy(x => x.LayerNo).OrderBy(x => x.Key))
            {
                Layer layer = new Layer { LayerNo = group.Key, Report = PresenterContainer };
                string caption = group.Select(x => x.LayerCaption).FirstOrDefault(x => !string.IsNullOrEmpty(x));
                if (caption != null)
                {
                    layer.Caption = caption;
                }
                foreach (ReportRegion region in group)
                {
                    layer.Items.Add(region);
                }
                regions.Items.Add(layer);
            }
            elements.Add(regions);
            SetPresenterReferences();
        }

        /// <summary>
        /// Gives every presenter the report it takes its data from; the property editors find the
        /// builder through it.
        /// </summary>
        protected void SetPresenterReferences()
        {
            foreach (ReportRegion region in PresenterContainer.Regions.Where(x => x.Presenter != null))
            {
                region.Presenter.ReportDefinitionReference = DataReport;
                region.Presenter.BelongsToTileTemplate = PresenterContainer is TileTemplate;
            }
        }

        /// <summary>
        /// A node over the container's columns or rows. Rows and columns added or removed on the
        /// node (through its NoOfItems) are added to or removed from the container.
        /// </summary>
        private ReportStructureElement CreateGridElement(ItemTypes itemType)
        {
            bool columns = itemType == ItemTypes.Columns;
            ReportStructureElement element = new ReportStructureElement
            {
                ID = columns ? "COLUMNS" : "ROWS",
                Caption = columns ? "Columns" : "Rows",
                Type = columns ? ReportStructureElement.ReportStructureType.COLUMNS : ReportStructureElement.ReportStructureType.ROWS
            };
            // The Items setter records the count of the container's columns or rows.
            element.Items = columns ? new ObservableCollection<object>(PresenterContainer.Columns) : new ObservableCollection<object>(PresenterContainer.Rows);
            element.ItemType = itemType;
            element.Items.CollectionChanged += (sender, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    foreach (object item in e.NewItems)
                    {
                        if (item is ColDef) PresenterContainer.Columns.Add((ColDef)item);
                        if (item is RowDef) PresenterContainer.Rows.Add((RowDef)item);
                    }
                }
                else if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    foreach (object item in e.OldItems)
                    {
                        if (item is ColDef) PresenterContainer.Columns.Remove((ColDef)item);
                        if (item is RowDef) PresenterContainer.Rows.Remove((RowDef)item);
                    }
                }
                RaisePropertyChanged("PresenterContainer");
            };
            return element;
        }
    }
}
