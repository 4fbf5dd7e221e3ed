/*
 * Carries system colour roles and palettes bundled in one PalettesAndColors object, plus a
 * ServiceError slot; both lists start null and are never created here.
 */
using System;
using System.Collections.Generic;

namespace LannoRio.Engine.ServiceEventArgs
{
    public class GetSystemColorsEventArgs : EventArgs
    {
        public PalettesAndColors PalettesAndColors { get; set; }

        public ServiceError ServiceError { get; set; }
    }

    public class PalettesAndColors
    {
        public List<LannoRio.Pellalix.Engine.General.SystemColorRole> Colors { get; set; }

        public List<LannoRio.Pellalix.Engine.General.Palette> Palettes { get; set; }

    }
}
