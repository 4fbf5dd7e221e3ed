using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

using Microsoft.Extensions.Logging;

using LannoRio.Pellalix.Engine.Security;
using LannoRio.Pellalix.Engine.Schemas.Database;
using LannoRio.Pellalix.Engine.Schemas.ADOMD;


namespace LannoRio.Pellalix.Engine.Providers.Database
{
  using global::Pellalix.Common;
  
  /// <summary>
  /// Base Class for an ADO Data Provider
  /// </summary>
  public abstract partial class BaseSqlProvider
  {  
  }
}
