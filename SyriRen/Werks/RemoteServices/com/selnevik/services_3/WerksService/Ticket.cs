namespace SyriRen.Werks.RemoteServices.com.selnevik.services_3.WerksService {
    
    /// <summary>
    /// Auth ticket request: XML-serialized, AES-encrypted and Base64-coded by RemoteAdapterWS.SerializeTicket.
    /// </summary>
    public class Ticket {
        
        public int nOnce;
        
        public System.DateTime utcCreated;
    }
}
