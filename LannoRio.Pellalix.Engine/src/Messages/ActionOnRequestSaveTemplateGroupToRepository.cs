/*
 * Payload that pairs a TemplateGroup to save with the id of its target folder.
 */
using LannoRio.Pellalix.Engine.ReportDefinition.TemplateGroup;

namespace LannoRio.Pellalix.Engine.Messages
{
    public class ActionOnRequestSaveTemplateGroupToRepository
    {
        public TemplateGroup ObjectToHandle { get; set; }
        public string FolderId { get; set; }
    }
}
