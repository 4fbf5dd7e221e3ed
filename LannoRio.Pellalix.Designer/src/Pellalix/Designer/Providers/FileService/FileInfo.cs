/*
 * Holds one stored file's metadata without its content, using System.Text.Json attributes: Id
 * mirrors FileId but is left out of JSON, and SystemFolder is written as its enum name. The copy
 * constructor duplicates the scalar fields and builds new Metadata objects, so editing the copy's
 * metadata does not change the source.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Pellalix.Designer.Providers.FileService
{
    /// <summary>
    /// Contains the file metadata without the file content
    /// </summary>
    public class FileInfo
    {
        public string TenantId { get; set; }
        public Guid FileId { get; set; }
        [JsonIgnore]
        public Guid Id => FileId;
        public Guid FolderId { get; set; }
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public SystemFolder? SystemFolder { get; set; }
        public string StreamId { get; set; } = "default";
        public string Name { get; set; }
        public long Size { get; set; }
        public string ContentType { get; set; }
        /// <summary>
        /// Both timestamps default to the local time at construction and keep that value unless the
        /// JSON supplies one.
        /// </summary>
        public DateTimeOffset Created { get; set; } = DateTimeOffset.Now;
        public DateTimeOffset Updated { get; set; } = DateTimeOffset.Now;
        public List<Metadata> Metadata { get; set; } = new List<Metadata>();
        public List<FileInfo> Streams { get; set; } = new List<FileInfo>();
        [JsonIgnore]
        public string PictureNameFromMetadata
        {
            get
            {
                // Takes the first entry whose Name is exactly "picturename" (case-sensitive);
                // without one, placeholder text is returned instead of null.
                Metadata md = this.Metadata.Find(x => x.Name == "picturename");
                if (md != null)
                {
                    return md.Value;
                }
                return "<No Picture Name found>";
            }
        }
        public FileInfo()
        {
        }
        // copy constructor
        public FileInfo(FileInfo fileInfo)
        {
            this.TenantId = fileInfo.TenantId;
            this.FileId = fileInfo.FileId;
            this.StreamId = fileInfo.StreamId;
            this.FolderId = fileInfo.FolderId;
            this.Name = fileInfo.Name;
            this.Size = fileInfo.Size;
            this.ContentType = fileInfo.ContentType;
            this.Created = fileInfo.Created;
            this.Updated = fileInfo.Updated;
            // SystemFolder and Streams are not copied, so the copy has a null SystemFolder and an
            // empty Streams list. A null Metadata list on the source gives an empty list.
            if (fileInfo.Metadata != null)
            {
                foreach (Metadata md in fileInfo.Metadata)
                {
                    Metadata md2 = new Metadata();
                    md2.Name = md.Name;
                    md2.Value = md.Value;
                    this.Metadata.Add(md2);
                }
            }
        }
    }
}
