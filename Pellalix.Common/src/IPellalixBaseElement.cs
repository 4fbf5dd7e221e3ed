/*
 * Describes the common shape of editable elements, which raise INotifyPropertyChanged events when
 * their properties change. Members marked JsonIgnore are left out of Newtonsoft.Json output, so
 * the serialized form carries only ID, Caption, Name, Description, SystemElementNoOverride,
 * EntityType and Status.
 */
using Newtonsoft.Json;
using Pellalix.Common;
using Pellalix.Common.Collections;
using System;
using System.ComponentModel;
using System.Runtime.Serialization.Json;

namespace Pellalix.Common
{
    public interface IPellalixBaseElement : INotifyPropertyChanged
    {
        String ID { get; set; }
        String Caption { get; set; }
        String Name { get; set; }
        String Description { get; set; }
        [JsonIgnore]
        bool IsSystemElement { get; set; }
        /// <summary>
        /// Nullable, so it can hold no value as well as true or false.
        /// </summary>
        bool? SystemElementNoOverride { get; set; }
        [JsonIgnore]
        bool Hidden { get; set; }
        bool Validate();
        [JsonIgnore]
        String Folder { get; set; }
        /// <summary>
        /// Getter only through the interface, so callers cannot change an element's type.
        /// </summary>
        PellalixEntityType EntityType { get;}
        PellalixBaseElementStatus Status { get; set; }
        bool HasChildrenWithStatus(PellalixBaseElementStatus status);

        [JsonIgnore]
        bool IsChecked { get; set; }

        [JsonIgnore]
        bool IsDirty { get; set; }

        [JsonIgnore]
        bool ShowCheckbox { get; set; }

        [JsonIgnore]
        bool NoLocalUpdate { get; set; }

        [JsonIgnore]
        String DB1LastDate { get; set; }

        [JsonIgnore]
        String DB2LastDate { get; set; }

        [JsonIgnore]
        String DB1UpdatedBy { get; set; }

        [JsonIgnore]
        String DB2UpdatedBy { get; set; }

        [JsonIgnore]
        int ImportOrder { get; set; }

        /// <summary>
        /// Unlike ImportOrder, this is read-only through the interface.
        /// </summary>
        [JsonIgnore]
        int UpdateOrder { get;}

        [JsonIgnore]
        String Message { get; set; }

        [JsonIgnore]
        Boolean DescriptionIsUrl { get; }

        /// <summary>
        /// Holds elements of this same interface, so dependencies can chain from element to
        /// element.
        /// </summary>
        [JsonIgnore]
        ObservableCollectionEx<IPellalixBaseElement> Dependencies { get; set; } 
    }
}
