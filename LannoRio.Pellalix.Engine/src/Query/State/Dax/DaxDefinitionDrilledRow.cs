/*
 * Records a drilled row's path as two parallel lists, the member values and the DAX names they
 * belong to, and renders each list as a comma-separated string on every read.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LannoRio.Pellalix.Engine.Query.State.Dax
{
    public class DaxDefinitionDrilledRow
    {
        public DaxDefinitionDrilledRow()
        {
            this.ValuePath = new List<string>();
            this.DaxNamePath = new List<string>();
        }

        public List<string> ValuePath { get; set; }
        public List<string> DaxNamePath { get; set; }

        /// <summary>
        /// Wraps each value in double quotes, so the values 2020 and Q1 give "2020","Q1"; an empty
        /// list gives an empty string.
        /// </summary>
        public string ValuePathAsString
        {
            get {
                string result = "";
                foreach (var item in this.ValuePath)
                    result = result + "\"" + item + "\",";
                result = result.TrimEnd(',');
                return result;
            }
        }

        /// <summary>
        /// Names are joined without quoting; TrimEnd removes every trailing comma, including any
        /// that end the last name itself.
        /// </summary>
        public string DaxNamesAsString
        {
            get
            {
                string result = "";
                foreach (var item in this.DaxNamePath)
                    result = result + item + ",";
                result = result.TrimEnd(',');
                return result;
            }
        }
        public string UniqueName { get; set; }
        public int LevelDepth { get; set; }

    }

}
