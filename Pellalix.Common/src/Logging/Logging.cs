/*
 * Holds one static, settable logger factory shared by the whole process; it stays null until some
 * code assigns it.
 */
using Microsoft.Extensions.Logging;

namespace Pellalix.Common.Logging;

public static class Logging
{
    public static ILoggerFactory? LoggerFactory { get; set; }
}
