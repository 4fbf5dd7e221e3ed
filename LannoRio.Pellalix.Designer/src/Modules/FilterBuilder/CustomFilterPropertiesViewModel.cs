using GalaSoft.MvvmLight;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.ReportDefinition.FilterEntities;
using System.Linq;

namespace LannoRio.Pellalix.Designer.Modules.FilterBuilder
{
    /// <summary>
    /// The impersonation settings of a filter: the hierarchy and measure it impersonates with, and
    /// the custom template. They are kept in the filter's DynamicProperties under their own names,
    /// so they are saved with the filter.
    /// </summary>
    public class CustomFilterPropertiesViewModel : ViewModelBase
    {
        private Filter _filter;

        public CustomFilterPropertiesViewModel(Filter filter)
        {
            _filter = filter;
        }

        public string CustomTemplate
        {
            get { return GetDynamicValue("CustomTemplate"); }
            set
            {
                if (GetDynamicValue("CustomTemplate") != value)
                {
                    SetDynamicValue("CustomTemplate", "Custom Template", value);
                    RaisePropertyChanged("CustomTemplate");
                }
            }
        }

        public string ImpersonationHierarchy
        {
            get { return GetDynamicValue("ImpersonationHierarchy"); }
            set
            {
                if (GetDynamicValue("ImpersonationHierarchy") != value)
                {
                    SetDynamicValue("ImpersonationHierarchy", "Impersonation Hierarchy", value);
                    RaisePropertyChanged("ImpersonationHierarchy");
                }
            }
        }

        public string ImpersonationMeasure
        {
            get { return GetDynamicValue("ImpersonationMeasure"); }
            set
            {
                if (GetDynamicValue("ImpersonationMeasure") != value)
                {
                    SetDynamicValue("ImpersonationMeasure", "Impersonation Measure", value);
                    RaisePropertyChanged("ImpersonationMeasure");
                }
            }
        }

        private string GetDynamicValue(string name)
        {
            DynamicProperty property = _filter.DynamicProperties.FirstOrDefault(x => x.Name == name);
            return property == null ? null : property.Value;
        }

        /// <summary>
        /// Adds the property on its first value, as the General tab does for DefaultExpansionLevel.
        /// </summary>
        private void SetDynamicValue(string name, string caption, string value)
        {
            DynamicProperty property = _filter.DynamicProperties.FirstOrDefault(x => x.Name == name);
            if (property != null)
            {
                property.Value = value;
            }
            else
            {
                _filter.DynamicProperties.Add(new DynamicProperty() { Name = name, Caption = caption, Value = value });
            }
        }
    }
}
