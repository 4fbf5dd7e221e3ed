/*
 * A named string value attached to a file; one constructor sets both properties, the other leaves
 * them null.
 */
namespace Pellalix.Designer.Providers.FileService
{
    public class Metadata
    {
        public Metadata()
        {

        }
        public Metadata(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
