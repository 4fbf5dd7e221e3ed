using System.Xml.Serialization;

namespace Pellalix.Common
{
}
