/*
 * Describes one query execution: identifiers, the MDX text, caching settings and caller context,
 * serialisable with XmlSerializer, with many values written as attributes. Several string getters
 * replace a null or empty value with a placeholder, and most of them store it, so reading a
 * property, including during serialisation, can change the object. CacheKey joins the connection,
 * the owner and an MD5 hash of the query, which ToBase32 and GetNextGroup turn into base32 text.
 * For private caches it also appends Base64 forms of three identity fields.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace Pellalix.Common.Logging
{
    public class QueryExecution
    {
        private string executionGUID = string.Empty;
        [XmlAttribute("ExecutionGUID")]
        public string ExecutionGUID {
            get
            {
                // A GUID is created on first read and stored, so later reads return the same
                // value; assigning null or an empty string makes the next read create a new one.
                if (string.IsNullOrEmpty(this.executionGUID))
                {
                    this.executionGUID = Guid.NewGuid().ToString();
                }
                return this.executionGUID;
            }
            set
            {
                this.executionGUID = value;
            }
        }

        private string ownerID = string.Empty;
        [XmlAttribute("OwnerID")]
        public string OwnerID {
            get
            {
                // The placeholder is stored in the field, so the property never returns an empty
                // value, and an empty owner appears as Unknown inside CacheKey.
                if (string.IsNullOrEmpty(this.ownerID))
                {
                    this.ownerID = "Unknown";
                }
                return this.ownerID;
            }
            set
            {
                this.ownerID = value;
            }
        }

        private string executionType = "Unknown";
        [XmlAttribute("ExecutionType")]
        public string ExecutionType
        {
            get
            {
                // Unlike the other defaulting getters, this one returns the placeholder without
                // storing it, so the field stays empty after a read.
                if (string.IsNullOrEmpty(this.executionType))
                {
                    return "Unknown";
                }
                return this.executionType;
            }
            set
            {
                this.executionType = value;
            }
        }
        private string queryID = string.Empty;
        [XmlAttribute("QueryID")]
        public string QueryID
        {
            get
            {                
                return this.queryID;
            }
            set
            {
                this.queryID = value;
            }
        }

        private string dateLevel = string.Empty;
        
        [XmlAttribute("DateLevel")]
        public string DateLevel{
            get
            {
                return this.dateLevel;
            }
            set
            {
                this.dateLevel = value;
            }
        }
        private string queryType = string.Empty;
        [XmlAttribute("QueryType")]
        public string QueryType
        {
            get
            {
                if(string.IsNullOrEmpty(this.queryType))
                {
                    this.queryType = "MDX";
                }
                return this.queryType;
            }
            set
            {
                this.queryType = value;
            }
        }
        /// <summary>
        /// Properties without an XmlAttribute, such as these three, are written by XmlSerializer as
        /// child elements instead of attributes.
        /// </summary>
        public string FilterId { get; set; }
        public string ReportId { get; set; }
        public string ReportContainerId { get; set; }

        private string connectionID = string.Empty;
        [XmlAttribute("ConnectionID")]
        public string ConnectionID
        {
            get
            {
                if (string.IsNullOrEmpty(this.connectionID))
                {
                    this.connectionID = "Unknown ConnectionID";
                }
                return this.connectionID;
            }
            set
            {
                this.connectionID = value;
            }
        }

        /// <summary>
        /// Serialised under the attribute name ActionID, not Action.
        /// </summary>
        [XmlAttribute("ActionID")]
        public ReportUsageAction Action { get; set; }

        private string contextID = string.Empty;
        [XmlAttribute("ContextID")]
        public string ContextID
        {
            get
            {
                if (string.IsNullOrEmpty(this.contextID))
                {
                    this.contextID = "Unknown Context";
                }
                return this.contextID;
            }
            set
            {
                this.contextID = value;
            }
        }

        private string clientProviderID = string.Empty;
        [XmlAttribute("ClientProviderID")]
        public string ClientProviderID
        {
            get
            {
                if (string.IsNullOrEmpty(this.clientProviderID))
                {
                    this.clientProviderID = "Unknown";
                }
                return this.clientProviderID;
            }
            set
            {
                this.clientProviderID = value;
            }
        }

        private string clientUserID = string.Empty;
        [XmlAttribute("ClientUserID")]
        public string ClientUserID
        {
            get
            {
                if (string.IsNullOrEmpty(this.clientUserID))
                {
                    this.clientUserID = "Unknown";
                }
                return this.clientUserID;
            }
            set
            {
                this.clientUserID = value;
            }
        }

        public string Issuer { get; set; }
        public string ObjectId { get; set; }
        public string OrgUniqueName { get; set; }


        [XmlAttribute("Mdx")]
        public string Mdx { get; set; }

        [XmlAttribute("OwnerType")]
        public string OwnerType { get; set; }

        public int CacheExpirationMinutes { get; set; }
        
        public bool RefreshOnExpiration { get; set; }

        public QueryResultCacheType CacheType { get; set; }

        private string cacheKey;
        public string CacheKey
        {
            
            
            // The key is computed on first read and cached, so later changes to ConnectionID,
            // OwnerID, Mdx or the identity fields do not alter a key already built. For a
            // CacheType other than Private or Public nothing is stored, and every read returns
            // null.
            get
            {
                if (this.cacheKey == null)
                {
                    if (CacheType == QueryResultCacheType.Private)
                    {
                        // Issuer, ObjectId and OrgUniqueName must be non-null here, because
                        // Encoding.GetBytes throws on null; the Base64 output never contains the
                        // underscore used as a separator.
                        string encIssuer = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(Issuer));
                        string encObjectId = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(ObjectId));
                        string encOrgUniqueName = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(OrgUniqueName));

                        // Private keys differ whenever Issuer, ObjectId or OrgUniqueName differ,
                        // while Public keys are equal for every caller with the same connection,
                        // owner and query text.
                        this.cacheKey = $"{ConnectionID}_{OwnerID}_{GetEncodedHash(Mdx)}_{encIssuer}_{encObjectId}_{encOrgUniqueName}";

                    }
                    else if (CacheType == QueryResultCacheType.Public)
                    {
                        this.cacheKey = $"{ConnectionID}_{OwnerID}_{GetEncodedHash(Mdx)}";
                    }
                }
                
                return this.cacheKey;
            }
          
        }

        public string CacheCategory { get; set; }
        public int ExecutionTimeout { get; set; }

        public string AlternativeDaxMetaConnectionId { get; set; }

        public bool ColdConnectionUsed { get; set; } = false;

        public DateTime? DatePeriodFirst { get; set; }
        public DateTime? DatePeriodLast { get; set; }

        private string GetEncodedHash(string text)
        {
            // MD5 yields 16 bytes, which ToBase32 renders as 32 characters; Mdx must not be null,
            // since GetBytes throws on null.
            byte[] hash = MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(text));
            return ToBase32(hash);
        }

        private string ToBase32(byte[] input)
        {
            const string _base32Chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";
            var sb = new StringBuilder();
            // Each pass takes up to 5 bytes and emits 8 characters, using '=' beyond the count
            // GetNextGroup returns. For a 16-byte hash the groups are 5, 5, 5 and 1 bytes, so the
            // last pass gives 2 letters and 6 '=' characters.
            for (int offset = 0; offset < input.Length;)
            {
                byte a, b, c, d, e, f, g, h;
                int numCharsToOutput = GetNextGroup(input, ref offset, out a, out b, out c, out d, out e, out f, out g, out h);

                sb.Append((numCharsToOutput >= 1) ? _base32Chars[a] : '=');
                sb.Append((numCharsToOutput >= 2) ? _base32Chars[b] : '=');
                sb.Append((numCharsToOutput >= 3) ? _base32Chars[c] : '=');
                sb.Append((numCharsToOutput >= 4) ? _base32Chars[d] : '=');
                sb.Append((numCharsToOutput >= 5) ? _base32Chars[e] : '=');
                sb.Append((numCharsToOutput >= 6) ? _base32Chars[f] : '=');
                sb.Append((numCharsToOutput >= 7) ? _base32Chars[g] : '=');
                sb.Append((numCharsToOutput >= 8) ? _base32Chars[h] : '=');
            }
            return sb.ToString();
        }

        private int GetNextGroup(Span<byte> input, ref int offset, out byte a, out byte b, out byte c, out byte d, out byte e, out byte f, out byte g, out byte h)
        {
            uint b1, b2, b3, b4, b5;
            int retVal;
            // The result is how many 5-bit characters the remaining bits need: 1 byte (8 bits)
            // needs 2, 2 bytes need 4, 3 need 5, 4 need 7, and 5 or more fill all 8.
            switch (input.Length - offset)
            {
                case 1: retVal = 2; break;
                case 2: retVal = 4; break;
                case 3: retVal = 5; break;
                case 4: retVal = 7; break;
                default: retVal = 8; break;
            }

            // Reads up to five bytes and moves offset past each one read; positions beyond the
            // input count as zero, so the bit split below works for a short final group.
            b1 = (offset < input.Length) ? input[offset++] : 0U;
            b2 = (offset < input.Length) ? input[offset++] : 0U;
            b3 = (offset < input.Length) ? input[offset++] : 0U;
            b4 = (offset < input.Length) ? input[offset++] : 0U;
            b5 = (offset < input.Length) ? input[offset++] : 0U;

            // The 40 bits of b1 to b5 are cut into eight 5-bit indexes, starting from the most
            // significant end; for example, b is the low 3 bits of b1 followed by the top 2 bits
            // of b2.
            a = (byte)(b1 >> 3);
            b = (byte)(((b1 & 0x07) << 2) | (b2 >> 6));
            c = (byte)((b2 >> 1) & 0x1f);
            d = (byte)(((b2 & 0x01) << 4) | (b3 >> 4));
            e = (byte)(((b3 & 0x0f) << 1) | (b4 >> 7));
            f = (byte)((b4 >> 2) & 0x1f);
            g = (byte)(((b4 & 0x03) << 3) | (b5 >> 5));
            h = (byte)(b5 & 0x1f);
            return retVal;
        }


    }
}
