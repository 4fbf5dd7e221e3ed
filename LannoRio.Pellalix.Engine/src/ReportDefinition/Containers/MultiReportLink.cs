/*
 * Describes the grid of a multi-report area as a list of row definitions and a list of column
 * definitions, each written as an XML array. Both lists are created on first read, so a caller
 * never gets null back. Replacing a whole list raises PropertyChanged under the list's name;
 * adding, removing or editing items raises nothing here, because no handler is attached to either
 * list.
 */
namespace LannoRio.Pellalix.Engine.ReportDefinition.Containers
{
    using global::Pellalix.Common.Collections;
    using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
    using System.ComponentModel;
    using System.Xml.Serialization;

    /// <summary>
    /// Several reports shown in one place of a report container, laid out on a grid of rows and
    /// columns.
    /// </summary>
    public class MultiReportLink : INotifyPropertyChanged
    {
        private ObservableCollectionEx<RowDef> _rows = null;
        private ObservableCollectionEx<ColDef> _columns = null;

        public MultiReportLink()
        {
        }

        [XmlArray("Rows")]
        public ObservableCollectionEx<RowDef> Rows
        {
            get
            {
                // Created on first read so that callers and the XML reader can add to the list
                // directly.
                if (_rows == null)
                {
                    _rows = new ObservableCollectionEx<RowDef>();
                }
                return _rows;
            }
            set
            {
                // Assigning null stores null, and the next read then makes a new empty list
                // without raising PropertyChanged.
                if (_rows != value)
                {
                    _rows = value;
                    RaisePropertyChanged("Rows");
                }
            }
        }

        [XmlArray("Columns")]
        public ObservableCollectionEx<ColDef> Columns
        {
            get
            {
                if (_columns == null)
                {
                    _columns = new ObservableCollectionEx<ColDef>();
                }
                return _columns;
            }
            set
            {
                if (_columns != value)
                {
                    _columns = value;
                    RaisePropertyChanged("Columns");
                }
            }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
