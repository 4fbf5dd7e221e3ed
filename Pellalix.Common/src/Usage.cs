/*
 * Attribute that stores the UsageType values given to it in a public array.
 */
using System;

namespace Pellalix.Common
{
    public class Usage : Attribute
    {
        public UsageType[] Usages;

        /// <summary>
        /// params lets callers list the values directly, and with none given, Usages becomes an
        /// empty array.
        /// </summary>
        public Usage(params UsageType[] usages)
        {
            this.Usages = usages;
        }

    }
}
