/*
 * Represents a folder node in a tree view that mixes subfolders and files. Children merges
 * Subfolders and Files into one CompositeCollection so a single hierarchical binding can show
 * both. Replacing Files raises change notices for Files and Children so the view rebuilds. Path
 * walks the ParentFolder links, which are left out of JSON and must be set after loading.
 * Newtonsoft.Json attributes write MyAccessLevel and FolderType as enum names.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Data;

namespace Pellalix.Designer.Providers.FileService
{
    public class Folder : INotifyPropertyChanged
    {
        public string TenantId { get; set; }
        public Guid FolderId { get; set; }
        [JsonIgnore]
        public Guid Id => FolderId;

        public Guid ParentFolderId { get; set; } = Guid.Empty;

        public List<Folder> Subfolders { get; set; } = new List<Folder>();

        private List<FileInfo> files = new List<FileInfo>();

        [JsonIgnore]
        public Folder ParentFolder { get; set; }

        [JsonIgnore]
        // We don't presently serialize the parent folders FolderId
        // but we do recurse on the base path
        public string Path
        {
            get
            {
                // Path joins FolderId GUIDs, not names, from the root down: for a root A holding
                // child B, B's path is "A/B". Recursion stops at the first folder whose
                // ParentFolder is null.
                if (ParentFolder != null)
                {
                    return ParentFolder.Path + "/" + this.FolderId.ToString();
                }
                else
                {
                    return this.FolderId.ToString();
                }
            }
        }

        public string Name { get; set; }
      
        public string OrganizationId { get; set; }

        public bool SubOrgAccess { get; set; }

        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Updated { get; set; }

        public List<Access> AccessControl { get; set; } = new List<Access>();

        public IList Children
        {
            get
            {
                // A new CompositeCollection is built on every read. Its containers wrap plain
                // lists that raise no collection-change events, so items added to those lists in
                // place appear only after Children is read again.
                var c = new CompositeCollection();
                c.Add(new CollectionContainer() { Collection = Subfolders });
                c.Add(new CollectionContainer() { Collection = Files });
                return c;
            }
            set
            {
                // The binding must have a instance to bind to, but we 
                // ignore the value since we just need it for  the 
                // compositecollection property above and the children will 
                // not change - only the contents of the sub collections does
            }
        }
        public List<FileInfo> Files
        {
            get
            {
                return this.files;
            }
            set
            {
                // The reference check skips notifications when the same list is assigned again.
                if (this.files != value)
                {
                    this.files = value;
                    RaisePropertyChanged("Files");
                    RaisePropertyChanged("Children");
                }
            }
        }
        #region Properties related to authorizations

        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public AccessLevel MyAccessLevel { get; set; }

        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public FolderType FolderType { get; set; }

        [JsonIgnore]
        public bool IsNew { get; set; }
        #endregion
        public Folder()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
