/*
 * Holds the settings for one OLAP or database connection and builds a connection string from them.
 * Nearly every property setter compares the new value with the stored one, assigns it, and then
 * calls RaisePropertyChanged. That call marks the object dirty unless the property name is in
 * GlobalConstants.PropertyIgnore, and then fires PropertyChanged. Most settings are persisted as
 * XML attributes, while runtime state such as Status, IsDirty and the decrypted Password is marked
 * XmlIgnore. ConnectionString is built lazily by BuildDefaultConnectionstring, and the result is
 * cached until it is assigned an empty value. Status is derived from IsNew and IsDirty whenever it
 * is read while still None.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Pellalix.Common.Security;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Pellalix.Common.Olap
{
	/// <summary>
	/// Defines a connectionstring and the meta-data to recreate it.
	/// </summary>
	[Serializable]
	public class QueryConnection
        : INotifyPropertyChanged
    {

        /// <summary>
        /// Will make sure any logging is handled via the Microsoft.Extensions.Logging implementation.
        /// (Important to make sure users can implement ILoggerFactory in Netcore applications.)
        /// </summary>
        [NonSerialized]
        private ILogger<QueryConnection> log;

        /// <summary>
        /// Default constructor.
        /// </summary>
		public QueryConnection()
		{
            // The logger comes from the shared factory. The field is NonSerialized, so it is left
            // out of binary serialization.
            log = Pellalix.Common.Logging.Logging.LoggerFactory.CreateLogger<QueryConnection>();            
		}

		#region Private

		/// <summary>
		/// Prefix shared by ID and ColdConnectionID. With IndexID 3, ID becomes "Connection_3".
		/// </summary>
		private const string _idString = "Connection_";

		/// <summary>
		/// Starts at 0, so a new instance reports ID "Connection_0" until IndexID is set.
		/// </summary>
		private int _indexID;

        [XmlAttribute("ID")]
        public virtual string ID {
            get
            {
                // A negative index means no real identity. For example, IndexID -1 yields "-"
                // instead of "Connection_-1".
                if (IndexID < 0)
                    return "-";
                return _idString + IndexID.ToString();
            }
        }

		[XmlAttribute("IndexID")]
		public int IndexID {
			get { return _indexID; }
			set
			{
				// Assigning the same index is a no-op, so no dirty flag or events are raised.
				if (_indexID != value)
				{
					_indexID = value;
					// SavedID only accepts its first non-empty value. The first index change
					// therefore records the ID at that moment, and later changes leave it
					// untouched. Use SetSavedID to overwrite it.
					SavedID = ID;
					// This effectively should trigger a save/update and update references to this object (Connection.ID)
					RaisePropertyChanged("ID");
					// Caption falls back to ID when no caption is set, so an index change can
					// change the displayed caption too.
					RaisePropertyChanged("Caption");
				}
			}
		}

        /// <summary>
        /// Defaults to -1, so ColdConnectionID reads "-" until an index of 0 or more is assigned.
        /// </summary>
        private int coldConnectionIndexID = -1;

        [XmlAttribute("ColdConnectionID")]
        public virtual string ColdConnectionID
        {
            get
            {
                if (ColdConnectionIndexID < 0)
                    return "-";
                return _idString + ColdConnectionIndexID.ToString();
            }
        }

        [XmlAttribute("ColdConnectionIndexID")]
        public int ColdConnectionIndexID
        {
            get { return coldConnectionIndexID; }
            set
            {
                if (coldConnectionIndexID != value)
                {
                    coldConnectionIndexID = value;
                    // Only the derived ColdConnectionID name is raised, not ColdConnectionIndexID
                    // itself.
                    RaisePropertyChanged("ColdConnectionID");
                }
            }
        }

		private ServerTypes _serverType = ServerTypes.AnalysisServices;

		[XmlAttribute("ServerType")]
		public ServerTypes ServerType {
			// The getter maps the stored value onto four members. AnalysisServices, WebApi and
			// AppInsights pass through, and any other value reads as DatabaseEngine.
			get { 
				//Make sure only valid values are returned - everything else is unknown.
				if (_serverType == ServerTypes.AnalysisServices)
				{
					return ServerTypes.AnalysisServices;
				}
				else if (_serverType == ServerTypes.WebApi)
				{
					return ServerTypes.WebApi;
				}
				else if (_serverType == ServerTypes.AppInsights)
				{
					return ServerTypes.AppInsights;
				} else
				{
					return ServerTypes.DatabaseEngine;
				}
			}
			set {
				// The comparison uses the raw incoming value. Assigning an unlisted value when the
				// field is already DatabaseEngine still re-stores DatabaseEngine and raises both
				// events.
				if (_serverType != value)
				{
                    //Make sure only valid types are set - everything else is Unknown.
                    if (value == ServerTypes.AnalysisServices)
					{
						_serverType = ServerTypes.AnalysisServices;
					}
					else if (value == ServerTypes.WebApi)
                    {
                        _serverType = ServerTypes.WebApi;
                    }
                    else if (value == ServerTypes.AppInsights)
                    {
                        _serverType = ServerTypes.AppInsights;
                    }
                    else
					{
						_serverType = ServerTypes.DatabaseEngine;
					}
					RaisePropertyChanged("ServerType");
					// IsWebApi is derived from the server type, so bindings to it are notified
					// here as well.
					RaisePropertyChanged("IsWebApi");
				}
			}
		}

		public bool IsWebApi
		{
			// Reads the backing field directly, which gives the same result as the normalized
			// ServerType getter.
			get { return _serverType == ServerTypes.WebApi; }
		}

		private WebApiType _webApiType;

		[XmlAttribute("WebApiType")]
		public WebApiType WebApiType
		{
			get { return _webApiType; }
			set
			{
				if (_webApiType != value)
				{
					_webApiType = value;
					RaisePropertyChanged("WebApiType");
				}
			}
		}

		private string _server = string.Empty;

		[XmlAttribute("Server")]
		public string Server {
			get { return _server; }
			set {
				// Uses the same compare, assign and raise pattern as the other simple setters. An
				// equal value raises nothing and leaves IsDirty unchanged.
				if (_server != value)
				{
					_server = value;
					RaisePropertyChanged("Server");
				}
			}
		}

		private string _userId = string.Empty;

		[XmlAttribute("UserId")]
		public string UserId {
			get { return _userId; }
			set {
				if (_userId != value)
				{
					_userId = value;
					RaisePropertyChanged("UserId");
				}
			}
		}

        private bool _encrypt;

        [XmlAttribute("Encrypt")]
        public bool Encrypt
        {
            get { return _encrypt; }
            set
            {
                if (_encrypt != value)
                {
                    _encrypt = value;
                    RaisePropertyChanged("Encrypt");
                }
            }
        }

        private bool _trustServerCertificate;

        [XmlAttribute("TrustServerCertificate")]
        public bool TrustServerCertificate
        {
            get { return _trustServerCertificate; }
            set
            {
                if (_trustServerCertificate != value)
                {
                    _trustServerCertificate = value;
                    RaisePropertyChanged("TrustServerCertificate");
                }
            }
        }

        /// <summary>
        /// Default used when no ConnectionTimeout attribute is loaded. The value is never inserted
        /// by BuildDefaultConnectionstring.
        /// </summary>
        private int _connectionTimeout = 30;

		[XmlAttribute("ConnectionTimeout")]
		public int ConnectionTimeout {
			get { return _connectionTimeout; }
			set {
				if (_connectionTimeout != value)
				{
					_connectionTimeout = value;
					RaisePropertyChanged("ConnectionTimeout");
				}
			}
		}

		private string _initialCatalog = string.Empty;

		[XmlAttribute("InitialCatalog")]
		public string InitialCatalog {
			get { return _initialCatalog; }
			set {
				if (_initialCatalog != value)
				{
					_initialCatalog = value;
					RaisePropertyChanged("InitialCatalog");
				}
			}
		}

		private string _description = string.Empty;

		[XmlAttribute("Description")]
		public string Description {
			get { return _description; }
			set {
				if (_description != value)
				{
					_description = value;
					RaisePropertyChanged("Description");
				}
			}
		}

        private bool _isDefault;

        [XmlAttribute("IsDefault")]
        public bool IsDefault
        {
            get { return _isDefault; }
            set
            {
                if (_isDefault != value)
                {
                    _isDefault = value;
                    RaisePropertyChanged("IsDefault");
                }
            }
        }

		private string _proxyServer = string.Empty;

		[XmlAttribute("ProxyServer")]
		public string ProxyServer {
			get { return _proxyServer; }
			set {
				if (_proxyServer != value)
				{
					_proxyServer = value;
					RaisePropertyChanged("ProxyServer");
				}
			}
		}

		/// <summary>
		/// Does a proxy server exist?
		/// </summary>
        [XmlIgnore]
        public bool UseProxy {
			// A proxy value that is empty or only whitespace counts as no proxy.
			get { return !string.IsNullOrWhiteSpace(ProxyServer); }
		}

        /// <summary>
        /// If true, then this connection is a read-only connection and should not be saved or deleted from the connections list.
        /// </summary>
        [XmlIgnore]
        public bool IsReadOnly { get; set; }

        private string _fullTextSearchConnectionID = string.Empty;

        /// <summary>
        /// If set, this connection has a specific Fulltext Search connection that should be used instead of the default set.
        /// </summary>
        [XmlAttribute("FullTextSearchConnectionID")]
        public string FullTextSearchConnectionID {
            get { return _fullTextSearchConnectionID; }
            set
            {
                if (_fullTextSearchConnectionID != value)
                {
                    _fullTextSearchConnectionID = value;
                    RaisePropertyChanged("FullTextSearchConnectionID");
                }
            }
        }

        private QueryConnection _fullTextSearchConnection;

        [XmlIgnore]
		public QueryConnection FullTextSearchConnection {
			get { return _fullTextSearchConnection; }
			set {
				if (_fullTextSearchConnection != value)
				{
					_fullTextSearchConnection = value;
					// Keeps the persisted ID in step with the object reference. Only the ID is
					// written to XML, and null clears the ID to an empty string.
					FullTextSearchConnectionID = value != null ? value.ID : string.Empty;
					RaisePropertyChanged("FullTextSearchConnection");
				}
			}
		}

        private string _fullTextSearchTableName = string.Empty;

        /// <summary>
        /// If set, this connection has a specific fulltext search table that should be used instead of the default set.
        /// </summary>
        [XmlAttribute("FullTextSearchTableName")]
        public string FullTextSearchTableName {
            get { return _fullTextSearchTableName; }
            set
            {
                if (_fullTextSearchTableName != value)
                {
                    _fullTextSearchTableName = value;
                    RaisePropertyChanged("FullTextSearchTableName");
                }
            }
        }

        private AuthenticationTypes _authentication = AuthenticationTypes.WindowsAuthentication;

        [XmlAttribute("Authentication")]
        public AuthenticationTypes Authentication {
			get { return _authentication; }
			set {
				if (_authentication != value)
				{
					_authentication = value;
					RaisePropertyChanged("Authentication");
				}
			}
		}

		private string _dataSource = string.Empty;

        [XmlAttribute("DataSource")]
        public string DataSource {
            get { return _dataSource; }
            set {
                if (_dataSource != value) {
                    _dataSource = value;
                    RaisePropertyChanged("Direct");
                }
            }
        }

        private bool _useRoles;

		[XmlAttribute("UseRoles")]
		public bool UseRoles {
			get { return _useRoles; }
			set {
				if (_useRoles != value)
				{
					_useRoles = value;
					RaisePropertyChanged("UseRoles");
				}
			}
		}

        private bool _useEffectiveUserName;

		[XmlAttribute("UseEffectiveUserName")]
		public bool UseEffectiveUserName {
			get { return _useEffectiveUserName; }
			set {
				if (_useEffectiveUserName != value)
				{
					_useEffectiveUserName = value;
					RaisePropertyChanged("UseEffectiveUserName");
				}
			}
		}

		private string _customData = string.Empty;

		[XmlAttribute("CustomData")]
		public string CustomData {
			get { return _customData; }
			set {
				if (_customData != value)
				{
					_customData = value;
					RaisePropertyChanged("CustomData");
				}
			}
		}

		private string _roles = string.Empty;

		[XmlAttribute("Roles")]
		public string Roles {
			get { return _roles; }
			set {
				if (_roles != value)
				{
					_roles = value;
					RaisePropertyChanged("Roles");
				}
			}
		}

		private string _effectiveUserName = string.Empty;

		[XmlAttribute("EffectiveUserName")]
		public string EffectiveUserName {
			get { return _effectiveUserName; }
			set {
				if (_effectiveUserName != value)
				{
					_effectiveUserName = value;
					RaisePropertyChanged("EffectiveUserName");
				}
			}
		}


		/// <summary>
		/// Default used when nothing is set. Both numeric and short text codes are accepted by the
		/// setter.
		/// </summary>
		private string _localeIdentifier = "1033";

		[XmlAttribute("LocaleIdentifier")]
		public string LocaleIdentifier {
			get { return _localeIdentifier; }
			set {
				if (_localeIdentifier != value)
				{
					int outValue = 0;
					// Any string that parses as an int is stored verbatim. For example, "1053" is
					// kept as "1053".
					if (Int32.TryParse(value, out outValue))
					{
						_localeIdentifier = value;
					} else
					{
						// Non-numeric input is matched case-insensitively. "SV" becomes "1053",
						// "gb" becomes "2057", and any unrecognized code falls back to "1033".
						switch (value.ToLower())
						{
							case "no":
								_localeIdentifier = "1044";
								break;
							case "en":
								_localeIdentifier = "1033";
								break;
							case "sv":
								_localeIdentifier = "1053";
								break;
							case "dk":
								_localeIdentifier = "1030";
								break;
							case "fi":
								_localeIdentifier = "1035";
								break;
							case "gb":
								_localeIdentifier = "2057";
								break;
							default:
								_localeIdentifier = "1033";
								break;
						}
					}

					RaisePropertyChanged("LocaleIdentifier");
				}
			}
		}

		private string _caption = string.Empty;

		[XmlAttribute("Caption")]
		public string Caption {
			get
			{
				// An empty or null caption falls back to ID. With no caption and IndexID 2,
				// Caption returns "Connection_2".
				if (string.IsNullOrEmpty(_caption))
				{
					return ID;
				} else
				{
					return _caption;
				}
			}
			set
			{
				if (_caption != value)
				{
					_caption = value;
					RaisePropertyChanged("Caption");
				}
			}
		}

        private string _userName = string.Empty;

        [XmlAttribute("UserName")]
        public string UserName
        {
            get { return _userName; }
            set
            {
                if (_userName != value)
                {
                    _userName = value;
                    RaisePropertyChanged("UserName");
                }
            }
        }

        private string _password = string.Empty;

        /// <summary>
        /// Access the stored encrypted password string.
        /// </summary>
        [XmlAttribute("EncryptedPassword")]
        public string EncryptedPassword
        {
            // Holds the ciphertext as stored. The Password property and
            // BuildDefaultConnectionstring read it and decrypt it.
            get { return _password; }
            set
            {
                if (_password != value)
                {
                    _password = value;
                    RaisePropertyChanged("EncryptedPassword");
                }
            }
        }

        /// <summary>
        /// Extra property parameter set up by a calling client (like tells which queries use this connection, so they can be conveniently shown in application UI).
        /// </summary>
        [XmlIgnore]
        public List<IPellalixBaseElement> QueriesUsing { get; set; }

        /// <summary>
        /// Raises the property changed in collections so presenters and such receives new values.
        /// </summary>
        public void RaiseQueriesUsing()
        {
            // Lets a client announce that it replaced or edited QueriesUsing. The list's own
            // changes raise nothing, and the call marks the connection dirty unless the name is
            // ignored.
            RaisePropertyChanged("QueriesUsing");
        }

        /// <summary>
        /// Decrypts the password each time you access this property.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            // Decrypts on every read, so callers should cache the result if they read it often.
            get { return Pellalix.Common.Security.Crypto.Decrypt(EncryptedPassword, true); }
            set
            {
                // Encrypts on every assignment. "Password" is raised even when the value is
                // unchanged, while EncryptedPassword raises only if the stored ciphertext differs.
                EncryptedPassword = Security.Crypto.Encrypt(value, true);
                RaisePropertyChanged("Password");
            }
        }

        private string _provider = string.Empty;

        [XmlAttribute("Provider")]
        public string Provider
        {
            get { return _provider; }
            set
            {
                if (_provider != value)
                {
                    _provider = value;
                    RaisePropertyChanged("Provider");
                }
            }
        }

        private string connectionString = string.Empty;

        /// <summary>
        /// The connection string that represents this connection configuration. It is built upon the other properties.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public string ConnectionString
        {
            get
            {
                // Built once on first read and then cached. Later property changes do not rebuild
                // it, but assigning an empty string forces a rebuild on the next read.
                if(string.IsNullOrEmpty(connectionString))
                {
                    connectionString = BuildDefaultConnectionstring();
                }
                return connectionString;
            }
            // Assigning an explicit string overrides the built value until it is cleared.
            set { connectionString = value; }
        }

        private bool disableCacheEvictionBasedOnDataLastUpdate;
        /// <summary>
        /// When set to true, this option means that the cache will never be evicted by first accessing if the cache is out of date. Useful in a OLAP scenario where you know exactly when the cache should be out of date.
        /// </summary>
        [XmlAttribute("DisableCacheEvictionBasedOnDataLastUpdate")]
        public bool DisableCacheEvictionBasedOnDataLastUpdate {
            get { return disableCacheEvictionBasedOnDataLastUpdate; }
            set
            {
                if (disableCacheEvictionBasedOnDataLastUpdate != value)
                {
                    disableCacheEvictionBasedOnDataLastUpdate = value;
                    RaisePropertyChanged("DisableCacheEvictionBasedOnDataLastUpdate");
                }
            }
        }

        public string ResolvedFullTextSearchConnectionID {
            // Goes through a helper that logs and returns an empty string if reading the setting
            // throws.
            get { return GetProperFullTextSearchConnectionId(); }
        }

        public string ResolvedFullTextSearchTableName {
            get { return GetProperFullTextSearchTable(); }
        }

        #endregion

        #region ToString

        public override string ToString()
        {
            return ID;
        }

		#endregion


		#region Helpers

        private string GetProperFullTextSearchConnectionId()
        {
            string tableName = "";
            // Starts from an empty string, so a failed read yields "" rather than propagating the
            // exception.
            try
            {
                tableName = this.FullTextSearchConnectionID;
            }
            catch (Exception ex)
            {
                log.LogError("An error occured while trying to extract the FullTextSearchConnectionId: " + ex.Message);
            }
            return tableName;
        }

        private string GetProperFullTextSearchTable()
        {
            string tableName = "";
            // Same guarded-read pattern as the connection ID helper, applied to the table name.
            try
            {
                tableName = this.FullTextSearchTableName;
            }
            catch (Exception ex)
            {
                log.LogError("An error occured while trying to extract the FullTextSearchTableName: " + ex.Message);
            }
            return tableName;
        }
        #endregion

        #region ConnectionString Builder

		/// <summary>
		/// Creates the connectionstring based on the properties set.
		/// </summary>
		/// <returns></returns>
		public string BuildDefaultConnectionstring()
		{
            string connectionstring = string.Empty;
            string passWord = string.Empty;
            try
            {
                // The database engine path chooses its format by authentication type. Every other
                // server type goes to the analysis-style branch below, which selects by
                // impersonation mode instead.
                if (this.ServerType == ServerTypes.DatabaseEngine)
                {
                    // Access token authentication puts no credentials in the string. It only sets
                    // Trusted_Connection=False and Encrypt=True.
                    if (Authentication == AuthenticationTypes.AccessToken)
                        connectionstring = String.Format("Data Source={0}; Initial Catalog={1};" + "Trusted_Connection=False;Encrypt=True;",
                                        this.Server, this.InitialCatalog);
                    else if (Authentication == AuthenticationTypes.SQLServerAuthentication)
                    {

                        // When PasswordIsDecrypted is true, EncryptedPassword is treated as
                        // already plain text and inserted as it is. Otherwise it is decrypted
                        // first.
                        passWord = EncryptedPassword;
                        if (!PasswordIsDecrypted)
                        {
                            passWord = Security.Crypto.Decrypt(passWord, true);
                            
                        }
                        connectionstring = String.Format("Data Source={0}; Initial Catalog={1};User ID={2};Password={3};",
                                        this.Server, this.InitialCatalog, this.UserName, passWord);
                    }
                    else
                    {
                        // Any authentication type other than token or SQL Server falls through to
                        // integrated security.
                        connectionstring = String.Format("Data Source={0};" + "Initial Catalog={1};Integrated Security=SSPI;",
                                        this.Server, this.InitialCatalog);
                    }

                    // Every format above ends with a semicolon, so the provider is appended as a
                    // final key.
                    if (!string.IsNullOrEmpty(Provider))
                    {
                        connectionstring += "Provider=" + Provider;
                    }

                }
                else
                {
                    // SQL Server authentication only selects the effective-user-name form on
                    // non-engine servers when UseEffectiveUserName is also set. Otherwise the
                    // checks below choose roles or a plain effective user.
                    if (Authentication == AuthenticationTypes.SQLServerAuthentication && UseEffectiveUserName == true)
                    {
                        ////Check that the EffectveUserName property is set before building connstring.
                        if (string.IsNullOrEmpty(EffectiveUserName))
                        {
                            throw new ArgumentNullException("EffectiveUserName",
                                "A connection string with EffectiveUserName was requested, but the EffectiveUserName property was not set.");
                        }
                        // Credentials are embedded only when both user name and decrypted password
                        // are non-blank. If either is blank, the credential-free variant is used.
                        if (!string.IsNullOrWhiteSpace(UserName) && !string.IsNullOrWhiteSpace(Password))
                        {
                            // String.Format is positional. The argument list must keep
                            // placeholders 4, 5, 7, 8 and 9 at those positions, and the 0 and null
                            // entries only fill unused slots.
                            connectionstring = string.Format("Data Source={0}; Initial Catalog={1}; Locale Identifier={4}; CustomData={5}; EffectiveUserName={7}; User ID={8}; Password='{9}'; Disable Prefetch Facts=True; Cache Ratio=1;",
                                Server, InitialCatalog, 0, 0, LocaleIdentifier, CustomData, null, EffectiveUserName, UserName, Password);
                        }
                        else
                        {
                            connectionstring = string.Format("Data Source={0}; Initial Catalog={1}; Locale Identifier={4}; CustomData={5}; EffectiveUserName={7}; Disable Prefetch Facts=True; Cache Ratio=1;",
                                Server, InitialCatalog, 0, 0, LocaleIdentifier, CustomData, null, EffectiveUserName);
                        }
                    }
                    else if (UseRoles)
                    {
                        //Check that the Roles property is set before building connstring.
                        if (string.IsNullOrEmpty(Roles))
                        {
                            // UseRoles requires a non-empty Roles value. The exception is caught
                            // below, logged, and rethrown to the caller.
                            throw new ArgumentNullException("Roles",
                                "A connection string with Roles was requested, but the Roles property was not set.");
                        }
                        if (!string.IsNullOrWhiteSpace(UserName) && !string.IsNullOrWhiteSpace(Password))
                        {
                            connectionstring = string.Format("Data Source={0}; Initial Catalog={1}; Locale Identifier={4}; Roles={6}; CustomData={5}; User ID={8}; Password='{9}'; Disable Prefetch Facts=True; Cache Ratio=1;",
                                Server, InitialCatalog, 0, 0, LocaleIdentifier, CustomData, Roles, null, UserName, Password);
                        }
                        else
                        {
                            // The same roles form, without User ID and Password, for connections
                            // that have no stored credentials.
                            connectionstring = string.Format("Data Source={0}; Initial Catalog={1}; Locale Identifier={4}; Roles={6}; CustomData={5}; Disable Prefetch Facts=True; Cache Ratio=1;",
                                Server, InitialCatalog, 0, 0, LocaleIdentifier, CustomData, Roles, null);
                        }
                    }
                    else
                    {
                        ////Check that the EffectveUserName property is set before building connstring.
                        if (string.IsNullOrEmpty(EffectiveUserName))
                        {
                            // This fallback always needs EffectiveUserName. A blank value makes
                            // ConnectionString throw instead of returning a string without that
                            // key.
                            throw new ArgumentNullException("EffectiveUserName",
                                "A connection string with EffectiveUserName was requested, but the EffectiveUserName property was not set.");
                        }
                        // CustomData is not included in this form. Position 5 is filled with 0 but
                        // is never referenced.
                        connectionstring = string.Format("Data Source={0}; Initial Catalog={1}; Locale Identifier={4}; EffectiveUserName={7}; Disable Prefetch Facts=True; Cache Ratio=1;",
                            Server, InitialCatalog, 0, 0, LocaleIdentifier, 0, 0, EffectiveUserName);
                    }
                }
                return connectionstring;
            }
            catch (Exception ex)
            {                
                log.LogError(ex, "An error occured while building ConnectionString!");
                // Rethrown after logging, so a ConnectionString read fails rather than caching an
                // empty string.
                throw;
            }
        }

		#endregion

        #region Properties

		#region Status & IsNew

		private PellalixBaseElementStatus _status;
        [XmlIgnore]
		public PellalixBaseElementStatus Status
		{
			get
			{
				// Status is derived only while it is None. An explicitly assigned status sticks
				// until it is set back to None. For example, IsNew true and IsDirty false gives
				// New.
				if (_status == PellalixBaseElementStatus.None)
				{
					// Any changes done after to Dirty and IsNew should be recorded automatically when requested.
					if (this.IsNew && this.IsDirty)
					{
						_status = PellalixBaseElementStatus.NewAndDirty;
					}
					else if (this.IsNew)
					{
						_status = PellalixBaseElementStatus.New;
					}
					else if (this.IsDirty)
					{
						_status = PellalixBaseElementStatus.Dirty;
					}
					else
					{
						// Leaves the status at None, so it is re-derived on the next read once
						// IsNew or IsDirty changes.
						_status = PellalixBaseElementStatus.None;
					}
				}
				return _status;
			}
			set
			{
				// Assigning Status raises "Status", which marks the object dirty unless that name
				// is in the ignore list.
				if (_status != value)
				{
					_status = value;
					RaisePropertyChanged("Status");
				}
			}
		}

        private bool _isNew;
        [XmlIgnore]
		public bool IsNew {
			get {
				return _isNew;
			}
			set {
				// Setting IsNew raises no event and does not touch Status. A Status already
				// derived as non-None keeps its old value.
				if (value != _isNew)
				{
					_isNew = value;
				}
			}
		}

        [XmlIgnore]
		public bool IsDirty { get; set; }

		[XmlIgnore]
		public bool IsDeleted { get; set; }

		#endregion

		#region Password & ConnectionString

        /// <summary>
        /// Tells BuildDefaultConnectionstring whether EncryptedPassword currently holds plain text.
        /// </summary>
        [XmlIgnore]
		public bool PasswordIsDecrypted { get; set; }

		#endregion

        #region SavedID

		private string _savedID = string.Empty;
        
		[XmlIgnore]
		public string SavedID
		{
			get { return _savedID; }
			set
			{
				// Only the first value is of importance. This implementation is special due to the ID being overridable.
				if (string.IsNullOrEmpty(_savedID))
				{
					// Write-once: only the first non-empty assignment is kept, so later ID changes
					// cannot overwrite the recorded identifier.
					_savedID = value;
				}
			}
		}
		#endregion

		#endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            // The dirty flag is set before listeners run, so handlers already see IsDirty true.
            // Names in GlobalConstants.PropertyIgnore notify without dirtying.
            if (!GlobalConstants.PropertyIgnore.Contains(propertyName))
            {
                this.IsDirty = true;
            }

            // Without subscribers, only the dirty flag is updated.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void _queryConnectionProperties_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("ConnectionProperties");
            // IsDirty is also set directly, so a collection change dirties the object even if
            // "ConnectionProperties" is in the ignore list.
            this.IsDirty = true;
        }

        private void ConnectionProperiesChanged(object sender, PropertyChangedEventArgs e)
        {
            // Filters on the child's property name. An ignored child property neither notifies nor
            // marks this connection dirty.
            if (!GlobalConstants.PropertyIgnore.Contains(e.PropertyName))
            {
                RaisePropertyChanged("ConnectionProperties");
                this.IsDirty = true;
            }
        }

        public void SetSavedID(string id)
        {
            // Bypasses the write-once rule of SavedID, replacing any recorded value, including
            // with an empty string.
            _savedID = id;
        }

        #endregion

        public object Clone()
        {
            // MemberwiseClone makes a shallow copy. The clone shares the QueriesUsing list, the
            // FullTextSearchConnection reference, the logger and the current PropertyChanged
            // subscribers, and it keeps the cached ConnectionString.
            return this.MemberwiseClone() as QueryConnection;
        }
    }
}
