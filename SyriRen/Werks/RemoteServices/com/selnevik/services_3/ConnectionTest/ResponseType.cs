/*
 * Outcome codes for a connection test call: OK first, then the ways the call can fail.
 */
namespace SyriRen.Werks.RemoteServices.com.selnevik.services_3.ConnectionTest {
    
    public enum ResponseType {
        
        /// <summary>
        /// These are the same ten names as WerksService.ResponseType, but the two types are
        /// separate and need a conversion to pass between them.
        /// </summary>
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
