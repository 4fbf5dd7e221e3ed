using System.Windows;
using Microsoft.Extensions.Logging;

namespace LannoRio.Pellalix.Designer
{
    /// <summary>
    /// The designer's start: sets the logger factory that the designer, engine and common classes
    /// take their loggers from, then opens the main window.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The main window; the designer's panes and controls reach the framework through it.
        /// </summary>
        public Shell MainShell { get; set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            global::Pellalix.Common.Logging.Logging.LoggerFactory = LoggerFactory.Create(builder => builder.AddDebug());
            base.OnStartup(e);

            MainShell = new Shell();
            MainShell.Show();
        }
    }
}
