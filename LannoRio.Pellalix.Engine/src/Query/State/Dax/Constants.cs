/*
 * Shared strings for building DAX text; NEWLINE is a property because Environment.NewLine cannot
 * be a const.
 */
using System;

namespace LannoRio.Pellalix.Engine.Query.State.Dax {
    public static class Constants {
        public const string DOUBLEQUOTE = "\"";
        public const string TAB = @"\t";
        public const string INDENT = "    ";
        public const string DATEPICKER_FILTER_ID = "__pellalixDatepicker";
        public static string NEWLINE { get { return System.Environment.NewLine; } }
    }
}
