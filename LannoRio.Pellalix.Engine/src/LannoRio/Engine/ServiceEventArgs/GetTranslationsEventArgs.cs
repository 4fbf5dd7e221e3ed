/*
 * Pairs a requested language ID with a flat list of translations for it, plus a ServiceError slot
 * for failures.
 */
using System;
using System.Collections.Generic;

namespace LannoRio.Engine.ServiceEventArgs
{
    public class GetTranslationsEventArgs : EventArgs
    {
        public string RequestedLanguageID { get; set; }

        public List<LannoRio.Pellalix.Engine.General.FlatTranslation> FlatTranslations { get; set; }

        public ServiceError ServiceError { get; set; }
    }
}
