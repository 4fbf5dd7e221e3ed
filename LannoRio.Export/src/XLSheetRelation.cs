/*
 * Pairs a relationship document with a sheet index and a file name. Setting a non-empty FileName
 * rewrites its first "sheet1" as "sheet" plus SheetIdx, so SheetIdx must be set first. For
 * example, "sheet1.xml" with SheetIdx 3 becomes "sheet3.xml".
 */
using System.Xml.Linq;

namespace LannoRio.Export
{
    public class XLSheetRelation
    {
        public XLSheetRelation(XDocument document)
        {
            this.Document = document;
        }

        public XDocument Document { get; private set; }

        public int SheetIdx { get; set; }

        private string _fileName = string.Empty;

        public string FileName
        {
            get { return this._fileName; }

            set
            {
                this._fileName = value;
                if (!string.IsNullOrEmpty(this._fileName))
                {
                    int idx = this._fileName.IndexOf("sheet1");
                    string newFileName = this._fileName.Substring(0, idx + 5) + this.SheetIdx.ToString() + this._fileName.Substring(idx + 6, this._fileName.Length - (idx + 6));
                    this._fileName = newFileName;
                }
            }
        }

    }
}
