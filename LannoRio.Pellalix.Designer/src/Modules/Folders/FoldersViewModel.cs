using LannoRio.Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.Query.Definition;
using LannoRio.Pellalix.Engine.ReportDefinition.Menu;
using Pellalix.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace LannoRio.Pellalix.Designer.Modules.Folders
{
    /// <summary>
    /// The folder tree of the framework: its folders with their subfolders and elements, read
    /// once from the provider on first use.
    /// </summary>
    public class FoldersViewModel : BaseViewModel
    {
        private ObservableCollection<IPellalixBaseElement> _rootElements;
        private List<PellalixFolder> _folders;

        public FoldersViewModel(FrameworkDbProvider provider)
        {
            FrameworkDbProvider = provider;
        }

        /// <summary>
        /// The top of the tree: the folders without a parent folder, then the elements that lie in
        /// no folder.
        /// </summary>
        public ObservableCollection<IPellalixBaseElement> RootElements
        {
            get
            {
                if (_rootElements == null)
                {
                    Load();
                }
                return _rootElements;
            }
        }

        /// <summary>
        /// Null when no folder has this ID.
        /// </summary>
        public PellalixFolder GetFolder(string id)
        {
            if (string.IsNullOrEmpty(id) || RootElements == null)
            {
                return null;
            }
            return _folders.FirstOrDefault(x => string.Equals(x.ID, id, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The folder that is marked as the default folder of this element type; null when none is.
        /// </summary>
        public PellalixFolder GetDefaultFolder(PellalixEntityType entityType)
        {
            if (RootElements == null)
            {
                return null;
            }
            return _folders.FirstOrDefault(x => x.DefaultFolder == entityType);
        }

        /// <summary>
        /// The element with this ID, searched through every folder; null when there is none.
        /// </summary>
        public IPellalixBaseElement GetElement(string id)
        {
            if (string.IsNullOrEmpty(id) || RootElements == null)
            {
                return null;
            }
            return _folders.SelectMany(x => x.Children).Concat(_rootElements)
                .FirstOrDefault(x => x != null && string.Equals(x.ID, id, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Puts an element into the tree under its folder; one outside the known folders appears
        /// when the tree is read again.
        /// </summary>
        public void AddElement(IPellalixBaseElement element)
        {
            PellalixFolder folder = GetFolder(element.Folder);
            if (folder != null)
            {
                folder.AddChildren(element);
            }
        }

        /// <summary>
        /// The element type as the designer names it: all query definitions report Query and menu
        /// groups Menu as their EntityType, so those are told apart by their class.
        /// </summary>
        public static PellalixEntityType GetRealEntityType(IPellalixBaseElement element)
        {
            if (element is DatabaseQueryDefinition)
            {
                return PellalixEntityType.DatabaseQuery;
            }
            if (element is AppInsightsQueryDefinition)
            {
                return PellalixEntityType.AppInsightsQuery;
            }
            if (element is DaxQueryDefinition)
            {
                return PellalixEntityType.DaxQuery;
            }
            if (element is MenuGroup)
            {
                return PellalixEntityType.MenuGroup;
            }
            return element.EntityType;
        }

        /// <summary>
        /// Builds the tree from the provider's flat list, in which a folder's parent comes before it.
        /// </summary>
        private void Load()
        {
            List<IPellalixBaseElement> elements = FrameworkDbProvider.GetFolders();
            if (elements == null)
            {
                return;
            }

            _folders = elements.OfType<PellalixFolder>().ToList();
            _rootElements = new ObservableCollection<IPellalixBaseElement>();
            foreach (IPellalixBaseElement element in elements)
            {
                PellalixFolder folder = element as PellalixFolder;
                PellalixFolder parent = folder != null ? folder.ParentFolder : GetFolder(element.Folder);
                if (parent == null)
                {
                    _rootElements.Add(element);
                }
                else if (folder != null)
                {
                    parent.AddFolder(folder);
                }
                else
                {
                    parent.AddChildren(element);
                }
            }
        }
    }
}
