using System.Windows.Forms;
using System.Net.Mail;

namespace SyriRen.Werks
{
   /// <summary>
   /// Extended MailMessage that carries flags for deleting the attachment after
   /// sending and for marking the last recipient.
   /// </summary>
   public class SyriRenMailMessage : MailMessage
   {
      /// <summary>
      /// Both flags start false, so a message keeps its attachment and is not treated as the last
      /// recipient unless a caller sets them.
      /// </summary>
      private bool m_bDeleteAttachmentAfterSend;
      private bool m_bIsLastRecipient;
      public SyriRenMailMessage()
      {
         m_bDeleteAttachmentAfterSend = false;
         m_bIsLastRecipient = false;
      }

      public bool bDeleteAttachmentAfterSend
      {
         get
         {
            return m_bDeleteAttachmentAfterSend;
         }
         
         set
         {
            m_bDeleteAttachmentAfterSend=value;
         }
      }

      /// <summary>
      /// This flag is only carried with the message; nothing in this class reads it.
      /// </summary>
      public bool bIsLastRecipient
      {
         get
         {
            return m_bIsLastRecipient;
         }
         
         set
         {
            m_bIsLastRecipient=value;
         }
      }
   }
}
