/*
 * Codes the outcome of an execution. OK is 1, failures are negative and grouped by hundreds, and
 * finer codes sit inside each group, such as -610 to -630 under SqlError -600; login failures use
 * -1001 and -1002.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization.Json;
using System.Xml.Serialization;

namespace Pellalix.Common.Logging
{
    [Serializable]
    public enum ExecutionStatus
    {
        Error = -1,
        Undetermined = 0,
        OK = 1,

        GeneralError = -100,
        AdomdError = -200,
        ConnectionError = -300,
        TimeoutError = -400,
        ParsingError = -500,
        SqlError = -600,

        InvalidUserName = -1001,
        InvalidPassword = -1002,

        /// <summary>
        /// Positive like OK, so a sign test alone counts it as no failure.
        /// </summary>
        NotExecuted = 10,
        Exceptionics = -110,
        Fatality = -120,
        Exception = -130,
        UnspecifiedError = -140,
        MdxExceptionics = -210,
        ConnectionExceptionics = -310,
        NullOrEmptySQLString = -610,
        SQLExecutionException = -620,
        SQLParsingError = -630,
       
    }
}
