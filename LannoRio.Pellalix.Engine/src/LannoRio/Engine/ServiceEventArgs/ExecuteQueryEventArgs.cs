/*
 * Carries one query run's execution record, its QueryResult and a ServiceError, with the execution
 * record created on first read.
 */
using System;

namespace LannoRio.Engine.ServiceEventArgs
{
    public class ExecuteQueryEventArgs : EventArgs
    {
        private global::Pellalix.Common.Logging.QueryExecution _queryExecution;
        public global::Pellalix.Common.Logging.QueryExecution QueryExecution
        {
            get
            {
                // Lazy creation means the getter never returns null; assigning null only makes the
                // next read build a fresh record.
                if (_queryExecution == null)
                {
                    _queryExecution = new global::Pellalix.Common.Logging.QueryExecution();
                }

                return _queryExecution;
            }
            set
            {
                _queryExecution = value;
            }
        }
        
        public LannoRio.Pellalix.Engine.Result.QueryResult Result { get; set; }

        public ServiceError ServiceError { get; set; }
    }
}
