/*
 * View model for the serialized result pane. It keeps the latest QueryResult, which is set from
 * the query-executed, DAX-query-executed and query-selected messages. From that result it derives
 * a caption and an XML text. Each change to the result raises notifications for all three bound
 * properties, so the view re-reads ResultXml, which serializes the result again through a memory
 * stream.
 */
using LannoRio.Pellalix.Engine.Messages;
using LannoRio.Pellalix.Engine.Result;
using System;
using System.IO;
using System.Xml.Serialization;
using LannoRio.Pellalix.Engine.Messages.UserControlMessages;

namespace LannoRio.Pellalix.Designer.Modules.QueryResults
{
    public class ResultSerializedViewModel : BaseViewModel
    {
        public ResultSerializedViewModel()
        {
            QueryExecutedMessage.Register(this, OnQueryExecuted);
            DaxQueryExecutedMessage.Register(this, OnDaxQueryExecuted);
            QuerySelectedMessage.Register(this, OnQuerySelected);
        }

        private string _caption = String.Empty;
        public string Caption
        {
            get
            {
                if (QueryResult != null)
                {
                    // Rebuilt on every read: "QueryResult (" plus ExecutionEnded plus ")" when a
                    // result exists.
                    _caption = "QueryResult (" + QueryResult.ExecutionEnded.ToString() + ")";
                }
                else
                {
                    _caption = "QueryResult";
                }
                return _caption;
            }
        }

        private string _resultXml = String.Empty;
        /// <summary>
        /// Serializes on every read, so each binding refresh pays the full XML cost.
        /// </summary>
        public string ResultXml
        {
            get
            {
                // When QueryResult is null, the getter returns whatever _resultXml last held,
                // which is the empty string before any result.
                if (QueryResult != null)
                {
                    _resultXml = SerializeQueryResult(QueryResult);
                }
                return _resultXml;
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
                if (_queryResult != value)
                {
                    _queryResult = value;
                    RaisePropertyChanged("Caption");
                    RaisePropertyChanged("QueryResult");
                    // Raising ResultXml makes the bound text box re-read the getter and so
                    // reserialize the new result.
                    RaisePropertyChanged("ResultXml");
                }
            }
        }

        private string SerializeQueryResult(QueryResult qr)
        {
            XmlSerializer ser = new XmlSerializer(typeof(QueryResult));
            string xmlQueryResult = String.Empty;

            using (Stream strm = new MemoryStream())
            {
                ser.Serialize(strm, qr);
                // The string is read before Close, while the stream is still usable.
                xmlQueryResult = GetStringFromMemoryStream(strm);
                strm.Close();
            }

            return xmlQueryResult;
        }

        private string GetStringFromMemoryStream(Stream m)
        {
            // An empty stream gives null instead of an empty string.
            if (m == null || m.Length == 0) return null;//nothing here

            m.Flush();
            // Rewinds after Serialize, which leaves the position at the end; otherwise ReadToEnd
            // returns nothing.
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
            // Selecting a stored query shows that query's saved result, through the same setter as
            // a fresh execution.
            this.QueryResult = payload.QueryResult;
        }

    }
}
