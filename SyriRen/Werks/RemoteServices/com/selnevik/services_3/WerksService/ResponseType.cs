/*
 * Service outcome codes in the werksservice XML namespace. XML serialization matches enum values
 * by member name, so renaming a member stops replies that use the old name from being read.
 */
namespace SyriRen.Werks.RemoteServices.com.selnevik.services_3.WerksService {
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.selnevik.com/schemas/werksservice/")]
    public enum ResponseType {
        
        ServiceResponseOK,
        
        ServiceResponseCommError,
        
        ServiceResponseServiceUnreachable,
        
        ServiceResponseServiceNotFound,
        
        ServiceResponseProxyReject,
        
        ServiceResponseSecureConnectionFailure,
        
        ServiceResponseCommunicationClientError,
        
        ServiceResponseCommunicationNotUnderstood,
        
        ServiceResponseCommunicationServerError,
        
        ServiceResponseCommunicationVersionMismatch,
    }
}
