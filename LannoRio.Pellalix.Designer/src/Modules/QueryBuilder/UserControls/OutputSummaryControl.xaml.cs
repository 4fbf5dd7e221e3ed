/*
 * Holds a plain record of an identifier, a name, a translated text and two boolean flags, with no
 * logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using LannoRio.Pellalix.Designer.Common;
using System.ComponentModel;
using LannoRio.Pellalix.Engine;


namespace LannoRio.Pellalix.Designer.Modules.QueryBuilder.UserControls
{
    public class DocTypeSimple
    {
        public string ID { get; set; }
        public string Name { get; set; }
		/// <summary>
		/// Both flags start false on every new instance until a caller sets them.
		/// </summary>
		public bool Highlighted { get; set; } = false;
		public bool Italicized { get; set; } = false;
		public string TranslatedText { get; set; }	
    }
}
