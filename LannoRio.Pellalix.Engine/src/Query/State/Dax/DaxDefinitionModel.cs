/*
 * Groups a model's name, caption and description with its tables in one serializable object that
 * holds data and does no work.
 */
using System;
using System.Collections.Generic;

namespace LannoRio.Pellalix.Engine.Query.State.Dax
{
    /// <summary>
    /// A tabular model and its tables, as read from the server.
    /// </summary>
    [Serializable()]
    public class DaxDefinitionModel
    {
        private List<DaxDefinitionTable> tables;

        public DaxDefinitionModel()
        {
        }

        public string Name { get; set; }

        public string Caption { get; set; }

        public string Description { get; set; }

        public List<DaxDefinitionTable> Tables
        {
            get
            {
                // The list is created on first read and has no setter: callers add tables to the
                // returned list, which is never null.
                if (tables == null)
                {
                    tables = new List<DaxDefinitionTable>();
                }
                return tables;
            }
        }
    }
}
