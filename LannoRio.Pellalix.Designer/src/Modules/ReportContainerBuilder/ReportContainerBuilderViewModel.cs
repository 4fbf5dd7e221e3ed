using LannoRio.Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.ReportDefinition.Containers;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
using Pellalix.Common;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace LannoRio.Pellalix.Designer.Modules.ReportContainerBuilder
{
    /// <summary>
    /// Editor view model of one report container. Besides the user's edits, the container is
    /// changed when an element it refers to is deleted or replaced elsewhere; DirtyReason tells
    /// why until the container is saved.
    /// </summary>
    public class ReportContainerBuilderViewModel : BaseViewModel
    {
        private ReportContainer _reportContainerDefinition;

        public ReportContainerBuilderViewModel(FrameworkDbProvider provider, ReportContainer reportContainer)
        {
            FrameworkDbProvider = provider;
            _reportContainerDefinition = reportContainer;
            _reportContainerDefinition.PropertyChanged += ReportContainerDefinition_PropertyChanged;
        }

        public ReportContainer ReportContainerDefinition
        {
            get { return _reportContainerDefinition; }
        }

        private void ReportContainerDefinition_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ElementChangedMessages.Send(ReportContainerDefinition, e.PropertyName);
        }

        public override string ID
        {
            get { return ReportContainerDefinition.ID; }
        }

        public override IPellalixBaseElement PellalixBaseElement
        {
            get { return ReportContainerDefinition; }
        }

        /// <summary>
        /// The name the container is saved under.
        /// </summary>
        public string FileName
        {
            get { return ReportContainerDefinition.Name; }
        }

        /// <summary>
        /// True only when the container is a system element and the main shell does not allow
        /// editing system elements.
        /// </summary>
        public bool IsSystemElementAndReadOnly
        {
            get { return ReportContainerDefinition.IsSystemElement && !(Application.Current as App).MainShell.AllowEditSystemElements; }
        }

        /// <summary>
        /// Links the report to the container, or associates the filter, read through the
        /// provider, with it.
        /// </summary>
        public void AddElement(IPellalixBaseElement element)
        {
            if (element is Report)
            {
                ReportContainerDefinition.ReportLinks.Add(new ReportLink { ReportID = element.ID, ReportContainerID = ID, Caption = element.Caption, Name = element.Name });
            }
            else if (element is Filter)
            {
                ReportContainerDefinition.FilterAssociations.Add(new FilterAssociation(FrameworkDbProvider.GetFilterWithoutReports(element.ID)));
            }
        }

        /// <summary>
        /// Removes every reference to the deleted element with this ID: its report links (loose
        /// and in groups), its filter associations, or the background image. IDs are unique
        /// across element types, so the ID alone finds the references.
        /// </summary>
        public void DeleteElementReference(PellalixEntityType type, string id)
        {
            bool changed = false;

            foreach (ReportLink link in ReportContainerDefinition.ReportLinks.Where(x => x.ReportID == id).ToList())
            {
                ReportContainerDefinition.ReportLinks.Remove(link);
                changed = true;
            }
            foreach (ReportGroup group in ReportContainerDefinition.ReportGroups)
            {
                foreach (ReportLink link in group.ReportLinks.Where(x => x.ReportID == id).ToList())
                {
                    group.ReportLinks.Remove(link);
                    changed = true;
                }
            }
            foreach (FilterAssociation association in ReportContainerDefinition.FilterAssociations.Where(x => x.FilterID == id).ToList())
            {
                ReportContainerDefinition.FilterAssociations.Remove(association);
                changed = true;
            }
            if (IsDatabaseImage(ReportContainerDefinition.BackgroundImage, id))
            {
                ReportContainerDefinition.BackgroundImage = null;
                changed = true;
            }

            if (changed)
            {
                DirtyReason = "Removed the references to the deleted " + type + " with ID '" + id + "'";
            }
        }

        /// <summary>
        /// Points every reference to the element with this ID at element instead: report links
        /// take its ID, caption and name, filter associations its ID, name, caption and the
        /// filter itself, and a background image its ID.
        /// </summary>
        public void ChangeElementReference(string id, IPellalixBaseElement element)
        {
            bool changed = false;

            foreach (ReportLink link in ReportContainerDefinition.AllReportLinks.Where(x => x.ReportID == id))
            {
                link.ReportID = element.ID;
                link.Caption = element.Caption;
                link.Name = element.Name;
                changed = true;
            }
            foreach (FilterAssociation association in ReportContainerDefinition.FilterAssociations.Where(x => x.FilterID == id))
            {
                association.FilterID = element.ID;
                association.Name = element.Name;
                association.Caption = element.Caption;
                if (element is Filter)
                {
                    association.Filter = element as Filter;
                }
                changed = true;
            }
            if (IsDatabaseImage(ReportContainerDefinition.BackgroundImage, id))
            {
                ReportContainerDefinition.BackgroundImage.Source = element.ID;
                changed = true;
            }

            if (changed)
            {
                DirtyReason = "Replaced the references to '" + id + "' with " + element.EntityType + " '" + element.Name + "' (" + element.ID + ")";
            }
        }
    }
}
