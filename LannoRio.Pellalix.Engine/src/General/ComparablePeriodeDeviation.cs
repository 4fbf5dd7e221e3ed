/*
 * Versioned element that holds an identifier, an optional date range and an integer Offset. Each
 * setter calls RaisePropertyChanged with its property name only when the stored value changes.
 * There is no validation here: FromDate may come after ToDate, either date may be null, and Offset
 * may be any int, negatives included.
 */
using System;

namespace LannoRio.Pellalix.Engine.General
{
    public class ComparablePeriodeDeviation : VersionControlElement
    {
        private DateTime? _fromDate;
        private DateTime? _toDate;
        private int  _offset;
        public ComparablePeriodeDeviation()
        {
        }

        private String _comparablePeriodeDeviationID = String.Empty;
        public String ComparablePeriodeDeviationID
        {
            get
            {
                return _comparablePeriodeDeviationID;
            }
            set
            {
                if (_comparablePeriodeDeviationID != value)
                {
                    _comparablePeriodeDeviationID = value;
                    this.RaisePropertyChanged("ComparablePeriodeDeviationID");
                }
            }
        }

        public DateTime? FromDate
        {
            get { return _fromDate; }
            set
            {
                // DateTime? uses lifted comparison. Setting null when the value is already null
                // counts as equal and raises nothing. Changing null to a date, or one date to
                // another, raises the event once.
                if (_fromDate != value)
                {
                    _fromDate = value;
                    this.RaisePropertyChanged("FromDate");
                }
            }
        }

        public DateTime? ToDate
        {
            get { return _toDate; }
            set
            {
                if (_toDate != value)
                {
                    _toDate = value;
                    this.RaisePropertyChanged("ToDate");
                }
            }
        }


        public int Offset
        {
            get { return _offset; }
            set
            {
                if (_offset != value)
                {
                    _offset = value;
                    this.RaisePropertyChanged("Offset");
                }
            }
        }

    }
}
