/*
 * A settable description of a data source connection: identifier, name, numeric type, server and
 * catalog, credentials, three optional security switches, extra connection arguments and audit
 * dates. It holds no logic, and the nullable bools and dates keep "not set" apart from false or a
 * default date.
 */
using System;

namespace LannoRio.Pellalix.Engine.Followers
{
    public class Connection
    {
        public String Id { get; set; }

        public String Name { get; set; }

        public int ConnectionType { get; set; }

        public String DataSource { get; set; }

        public String InitialCatalog { get; set; }

        public String UserId { get; set; }

        public string Password { get; set; }

        public bool? UseIntegratedSecurity { get; set; }

        public bool? UseEffectiveUserName { get; set; }

        public bool? UseRolesAndCustomData { get; set; }

        public String CustomConnectionArguments { get; set; }

        public string LastUpdatedBy { get; set; }

        public DateTime? CreatedDate { get; set; }

        public DateTime? UpdatedDate { get; set; }

        public DateTime? DeletedDate { get; set; }

    }
}
