/*
 * Builds a user-facing error description, made of a Header, a Message and name/value Details rows,
 * from either an exception or a failed OLAP query result. Each constructor stores its inputs and
 * then runs one parser: the exception constructors call ParseException, which adds execution rows
 * when an execution record is present and chooses timeout or generic wording. The query-result
 * constructor calls ParseQueryResultException, which builds the wording from the result's status,
 * MDX error text and MDX. Header and Message start as empty strings and stay settable afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pellalix.Common.Logging;

namespace LannoRio.Engine.ServiceEventArgs
{
    public class ServiceError
    {
        private string _header = string.Empty;
        private string _message = string.Empty;
        
        private Exception _exception;
        private global::Pellalix.Common.Logging.QueryExecution _execution;
        private LannoRio.Pellalix.Engine.Result.QueryResult _queryResult;
        /// <summary>
        /// Each entry is a pair: the first element names the value, the second holds it as text.
        /// </summary>
        private List<string[]> _details;

        /// <summary>
        /// ex must be non-null, because ParseException reads its type.
        /// </summary>
        public ServiceError(Exception ex, global::Pellalix.Common.Logging.QueryExecution Execution)
        {
            _exception = ex;
            _execution = Execution;
            
            ParseException();
        }

        /// <summary>
        /// Assigns the caller's list before parsing, so Details is the same list the caller holds.
        /// No execution record is stored here, so ParseException adds no execution rows and only
        /// sets Header and Message.
        /// </summary>
        public ServiceError(Exception ex, List<string[]> details)
        {
            Details = details;

            _exception = ex;
            ParseException();
        }

        /// <summary>
        /// Leaves _exception and Details untouched; only Header and Message are derived from the
        /// query result.
        /// </summary>
        public ServiceError(LannoRio.Pellalix.Engine.Result.QueryResult queryResult, global::Pellalix.Common.Logging.QueryExecution Execution)
        {
            _queryResult = queryResult;
            _execution = Execution;

            ParseQueryResultException();
        }

        public string Header
        {
            get { return _header; }
            set { _header = value; }
        }

        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }

        public List<string[]> Details
        {
            get
            {
                // Lazy creation keeps Details non-null on read, even when a constructor was given
                // a null list.
                if (_details == null)
                {
                    _details = new List<string[]>();
                }

                return _details;
            }
            set
            {
                _details = value;
            }
        }

        private void ParseQueryResultException()
        {
            Header = "OLAP Error: " + _queryResult.ExecutionStatus.ToString();
            Message = "An error occured while executing the command against the OLAP database" + Environment.NewLine + Environment.NewLine + _queryResult.MdxErrorMessage + Environment.NewLine + Environment.NewLine + "---------------------------------------" + Environment.NewLine + _queryResult.MDX; 
        }

        private void ParseException()
        {
            if (_execution != null)
            {
                Details.Add(new string[] { "ExecutionGUID", _execution.ExecutionGUID });
                Details.Add(new string[] { "ExecutionType", _execution.ExecutionType.ToString() });
                Details.Add(new string[] { "Action", _execution.Action.ToString() });
                // Records the time this error object was built, not a time read from the execution
                // record.
                Details.Add(new string[] { "Ended", DateTime.Now.ToString() });
                Details.Add(new string[] { "ClientUserID", _execution.ClientUserID });
                Details.Add(new string[] { "OwnerID", _execution.OwnerID });
                Details.Add(new string[] { "ContextID", _execution.ContextID.ToString() });
                Details.Add(new string[] { "ExecutionGUID", _execution.ExecutionGUID });
                Details.Add(new string[] { "QueryID", _execution.QueryID });
                Details.Add(new string[] { "Mdx", _execution.Mdx });
            }

            // Exact type comparison: an exception derived from TimeoutException falls through to
            // the generic wording below.
            if (_exception.GetType() == typeof(TimeoutException))
            {
                Header = "The request timed out";
                Message = "The application gave up waiting for a response from the server." + Environment.NewLine + "The application will not wait for more than 60 seconds on a response from the server." + Environment.NewLine + Environment.NewLine + "The cause of this problem is likely one of the following: " + Environment.NewLine + Environment.NewLine +
                    "  * The web server is too busy or unavailable at the moment" + Environment.NewLine + "  * The OLAP database is too busy or unavailable at the moment" + Environment.NewLine + "  * The query against the OLAP database is too heavy for the SQL Server too handle within the alloted time frame (60 seconds)" + Environment.NewLine + Environment.NewLine +
                    "If the problem persists, you may want to notify the administrators.";
                // Returning here keeps the generic header and the raw exception message from
                // overwriting the timeout text.
                return;
                
            }

            Header = "An error occured while communicating with the server";
            Message = _exception.Message;
        }

    }
}
