/*
 * Event argument types for document export: the Get variants pair a requested report ID with the
 * document's raw bytes, while the Generate variants pair a report or report container ID with a
 * string DocumentToken instead of bytes. Every type carries its own ServiceError slot.
 */
using System;

namespace LannoRio.Engine.ServiceEventArgs
{
    public class GetPdfEventArgs : EventArgs
    {
        public string RequestedReportID { get; set; }

        /// <summary>
        /// Null until assigned; no default array is created here.
        /// </summary>
        public byte[] PdfResponse { get; set; }

        public ServiceError ServiceError { get; set; }
    }

    public class GeneratePdfEventArgs : EventArgs
    {
        public string RequestedReportID { get; set; }

        public string DocumentToken { get; set; }

        public ServiceError ServiceError { get; set; }
    }

    public class GetExcelEventArgs : EventArgs
    {
        public string RequestedReportID { get; set; }

        public byte[] ExcelResponse { get; set; }

        public ServiceError ServiceError { get; set; }
    }

    public class GenerateExcelEventArgs : EventArgs
    {
        public string RequestedReportID { get; set; }

        public string DocumentToken { get; set; }

        public ServiceError ServiceError { get; set; }
    }

    public class GeneratePdfFromContainerEventArgs : EventArgs
    {
        public string RequestedReportContainerID { get; set; }

        public string DocumentToken { get; set; }

        public ServiceError ServiceError { get; set; }
    }
}
