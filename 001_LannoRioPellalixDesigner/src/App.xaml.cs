using System.Windows;
using Microsoft.Extensions.Logging;

namespace LannoRio.Pellalix.Designer
{
    /// <summary>
    /// The designer's start: sets the logger factory that the designer, engine and common classes
    /// take their loggers from.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            global::Pellalix.Common.Logging.Logging.LoggerFactory = LoggerFactory.Create(builder => builder.AddDebug());
            base.OnStartup(e);
        }
    }
}
