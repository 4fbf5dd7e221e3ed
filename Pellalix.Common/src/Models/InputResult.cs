/*
 * Plain holder for an input execution id and a storage status code, text and message, with a
 * one-line text form.
 */
namespace Pellalix.Common.Models
{
    public class InputResult
    {
        public string? ExecuteInputGUID { get; set; }
        public int StorageStatus { get; set; }
        public string? StorageStatusText { get; set; }
        public string? StorageStatusMessage { get; set; }

        public override string ToString()
        {
            // Null strings print as empty, so a fresh instance gives "ExecuteInputGUID: ,
            // StorageStatus = 0, ...".
            return  $"ExecuteInputGUID: {ExecuteInputGUID}, StorageStatus = {StorageStatus}, StorageStatusText = {StorageStatusText}, StorageStatusMessage = {StorageStatusMessage}";
        }
    }
}
