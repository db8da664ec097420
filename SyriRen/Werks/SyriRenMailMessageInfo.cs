/*
 * Holds the parts of one outgoing mail: a recipient list chosen from one of two configured
 * destination lists, short and long subject and body texts, and attachment details with a flag for
 * deleting the attachment afterwards. All values are set once in the constructor and exposed
 * through read-only properties.
 */
using System;
using System.Globalization;
using System.Security;
using System.Net.Mail;
using Telerik.WinControls.UI;
using SyriRen.Logging;
using System.Reflection;
using System.Windows.Forms;
using System.Security.Permissions;
using Calbelia.Brarenia.DormeRa;
using Microsoft.Win32;
using NetFwTypeLib;
using ICSharpCode.SharpZipLib.Zip;

namespace SyriRen.Werks {
   // Global Mail message object with the extra item for 'DeleteAttachmentAfterSend'
   public class SyriRenMailMessageInfo {
      private string m_ShortSubject;
      private string m_LongSubject;
      private string m_ShortBody;
      private string m_LongBody;
      private bool m_bDeleteAttachmentWhenComplete;
      private MailAddressCollection m_To;
      private string m_AttachmentFileName;
      private string m_AttachmentContentType;

      /// <summary>
      /// Builds the recipient collection first and copies the other arguments only afterwards, so
      /// if adding addresses throws, the exception is logged and every text, attachment and flag
      /// field is left at its default (null or false).
      /// </summary>
      public SyriRenMailMessageInfo( string LongSubject, string ShortSubject, string LongBody, string ShortBody, string AttachmentFileName, string AttachmentContentType, CMail.RecipientsType recipientsListToUse, bool bDeleteAttachmentWhenComplete ) {
         try {
            m_To = new MailAddressCollection();
            // Only SendToRecipients picks the send-to list; any other value falls through to the
            // alerts list.
            if ( recipientsListToUse == CMail.RecipientsType.SendToRecipients ) {
               // MailAddressCollection.Add parses its string argument as one or more
               // comma-separated addresses, so the string form of the list must be in that format.
               m_To.Add( G.Mail.EmailDestinations_SendToList.ToString() );
            }
            else {
               m_To.Add( G.Mail.EmailDestinations_AlertsList.ToString() );
            }
            this.m_ShortSubject = ShortSubject;
            this.m_LongSubject = LongSubject;
            this.m_ShortBody = ShortBody;
            this.m_LongBody = LongBody;
            this.m_AttachmentFileName = AttachmentFileName;
            this.m_AttachmentContentType = AttachmentContentType;
            this.m_bDeleteAttachmentWhenComplete = bDeleteAttachmentWhenComplete;
         }
         catch ( Exception ex ) {
            // The exception is written to the event log and not rethrown, so the caller still
            // receives an object.
            G.WerksEventLog.Write( LogLevel.Exception, String.Format( CultureInfo.InvariantCulture, "Exception in {0}, {1}", MethodBase.GetCurrentMethod().Name, ex ) );
         }
      }

      /// <summary>
      /// Returns the collection itself, so a caller can still add or remove recipients even though
      /// the property has no setter.
      /// </summary>
      public MailAddressCollection To {
         get {
            return this.m_To;
         }
      }

      public String ShortSubject {
         get {
            return this.m_ShortSubject;
         }
      }

      public String LongSubject {
         get {
            return this.m_LongSubject;
         }
      }

      public String ShortBody {
         get {
            return this.m_ShortBody;
         }
      }

      public String LongBody {
         get {
            return this.m_LongBody;
         }
      }

      public bool bDeleteAttachmentWhenComplete {
         get {
            return this.m_bDeleteAttachmentWhenComplete;
         }
      }

      public String AttachmentFileName {
         get {
            return this.m_AttachmentFileName;
         }
      }

      public String AttachmentContentType {
         get {
            return this.m_AttachmentContentType;
         }
      }
   }  // End of Global Message class
}  // End of SyriRen.Werks namespace
