using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging.Abstractions;
using Pellalix.Common.Configuration;

namespace Pellalix.Tests;

/// <summary>
/// What the program's host does before anything else: the logger factory, and the data folder
/// for the settings file (here a fresh temporary folder).
/// </summary>
internal static class TestSetup
{
    public static readonly string DataDirectory = Path.Combine(Path.GetTempPath(), "pellalix-tests-" + Guid.NewGuid().ToString("N"));

    [ModuleInitializer]
    internal static void Init()
    {
        global::Pellalix.Common.Logging.Logging.LoggerFactory = NullLoggerFactory.Instance;
        FileLocationHelper.DataDirectory = DataDirectory;
    }
}
