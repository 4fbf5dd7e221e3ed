/*
 * View model for the browsable result pane, holding the most recent QueryResult. Three messages
 * (query executed, DAX query executed and query selected) all go through the QueryResult setter,
 * which notifies the bindings. Caption is derived from the current result on every read. A private
 * helper can turn a result into an XML string through a memory stream.
 */
using LannoRio.Pellalix.Engine.Messages;
using LannoRio.Pellalix.Engine.Result;
using System;
using System.IO;
using System.Windows.Controls.Primitives;
using System.Xml.Serialization;
using LannoRio.Pellalix.Engine.Messages.UserControlMessages;
using GalaSoft.MvvmLight.Messaging;

namespace LannoRio.Pellalix.Designer.Modules.QueryResults
{
    public class ResultBrowsableViewModel : BaseViewModel
    {
        public ResultBrowsableViewModel()
        {
            // Every source of a result ends in the same setter, so the notification logic lives in
            // one place.
            QueryExecutedMessage.Register(this, OnQueryExecuted);
            DaxQueryExecutedMessage.Register(this, OnDaxQueryExecuted);
            QuerySelectedMessage.Register(this, OnQuerySelected);
        }

        private string _caption = String.Empty;
        public string Caption
        {
            get
            {
                // Recomputed on every read rather than cached. With a result the caption becomes
                // "Browsable result (" plus ExecutionEnded plus ")"; without one it is the bare
                // text.
                if (QueryResult != null)
                {
                    _caption = "Browsable result (" + QueryResult.ExecutionEnded.ToString() + ")";
                }
                else
                {
                    _caption = "Browsable result";
                }
                return _caption;
            }
        }

        private QueryResult _queryResult;
        public QueryResult QueryResult
        {
            get
            {
                return _queryResult;
            }

            set
            {
                // Notifies only when the reference changes, so assigning the same instance again
                // raises nothing. Caption is raised as well because it is derived from this value.
                if (_queryResult != value)
                {
                    _queryResult = value;
                    RaisePropertyChanged("Caption");
                    RaisePropertyChanged("QueryResult");
                }
            }
        }

        private string SerializeQueryResult(QueryResult qr)
        {
            // Serializes the whole QueryResult graph as XML into memory, then reads it back as
            // text.
            XmlSerializer ser = new XmlSerializer(typeof(QueryResult));
            string xmlQueryResult = String.Empty;

            using (Stream strm = new MemoryStream())
            {
                ser.Serialize(strm, qr);
                xmlQueryResult = GetStringFromMemoryStream(strm);
                strm.Close();
            }
            return xmlQueryResult;
        }

        private string GetStringFromMemoryStream(Stream m)
        {
            // An empty stream yields null instead of an empty string.
            if (m == null || m.Length == 0) return null;//nothing here

            m.Flush();
            // Serialize leaves the position at the end of the stream. Without rewinding to 0,
            // ReadToEnd would return nothing.
            m.Position = 0;

            return new StreamReader(m).ReadToEnd();
        }

        public void OnQueryExecuted(QueryExecutedPayload Payload)
        {
            this.QueryResult = Payload.QueryResult;
        }

        public void OnDaxQueryExecuted(DaxQueryExecutedPayload Payload)
        {
            this.QueryResult = Payload.QueryResult;
        }

        public void OnQuerySelected(QuerySelectedPayload payload)
        {
            this.QueryResult = payload.QueryResult;
        }

    }
}
