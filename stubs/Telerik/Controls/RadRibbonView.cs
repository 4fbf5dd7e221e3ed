// Stand-in for Telerik UI for WPF, which no package registry serves: a ribbon with its tabs,
// groups and contextual groups, shown as nested items with their headers.
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Its items are RadRibbonTabs. The contextual groups are kept; no tab is hidden for them.
    /// </summary>
    public class RadRibbonView : ItemsControl
    {
        private readonly Collection<RadRibbonContextualGroup> contextualGroups = new Collection<RadRibbonContextualGroup>();

        public Collection<RadRibbonContextualGroup> ContextualGroups
        {
            get { return contextualGroups; }
        }
    }

    public class RadRibbonContextualGroup : HeaderedItemsControl
    {
    }

    public class RadRibbonTab : HeaderedItemsControl
    {
        /// <summary>
        /// The x:Name of the RadRibbonContextualGroup this tab belongs to.
        /// </summary>
        public string ContextualGroupName { get; set; }
    }

    public class RadRibbonGroup : HeaderedItemsControl
    {
    }
}
