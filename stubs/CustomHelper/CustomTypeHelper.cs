// Stand-in for the outside CustomHelper library, which no package registry serves: a small working
// replacement holding only the members the engine calls (TranslationWrapper in
// LannoRio.Pellalix.Engine/src/General/Translation.cs).
using System.ComponentModel;

namespace CustomHelper
{
    /// <summary>
    /// Base for classes that carry properties added at run time by name. The names are shared by
    /// every instance of T; each instance keeps its own values. ClearProperties drops the names,
    /// and with them the values of every instance.
    /// </summary>
    public class CustomTypeHelper<T> : INotifyPropertyChanged
    {
        private static readonly List<string> propertyNames = new List<string>();
        private static int generation;

        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private int valuesGeneration;

        public event PropertyChangedEventHandler PropertyChanged;

        public static void ClearProperties()
        {
            propertyNames.Clear();
            generation++;
        }

        public void SetPropertyValue(string propertyName, object value)
        {
            DropClearedValues();
            if (!propertyNames.Contains(propertyName))
                propertyNames.Add(propertyName);
            values[propertyName] = value;
            RaisePropertyChanged(propertyName);
        }

        public TV GetPropertyValue<TV>(string propertyName)
        {
            DropClearedValues();
            if (values.TryGetValue(propertyName, out object value) && value is TV typed)
                return typed;
            return default;
        }

        private void DropClearedValues()
        {
            if (valuesGeneration != generation)
            {
                values.Clear();
                valuesGeneration = generation;
            }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
