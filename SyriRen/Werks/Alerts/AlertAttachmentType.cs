using Syriren.Core.Attributes;

namespace SyriRen.Werks.Alerts
{
   /// <summary>
   /// What an e-mail alert sends a recipient. The names are sent to the online service as the
   /// recipient's MessageType and parsed back from it.
   /// </summary>
   public enum AlertAttachmentType
   {
      [Description("AlertActions_SendTextMsg_Description", "Text Message")]
      TextOnly,
      [Description("AlertActions_SendVideoFrame_Description", "Snapshot")]
      TextAndImage,
      [Description("AlertActions_SendShortText_Description", "Short Text Message")]
      TextMessage
   }
}
