/*
 * Event data for a finished RegisterCameras call, with the service's ResponseType in the first
 * entry of results.
 */
namespace SyriRen.Werks.RemoteServices.com.selnevik.services_3.WerksService {
    
    public delegate void RegisterCamerasCompletedEventHandler(object sender, RegisterCamerasCompletedEventArgs e);
    
    public partial class RegisterCamerasCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal RegisterCamerasCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public ResponseType Result {
            get {
                // Throws when the call failed or was cancelled; otherwise unboxes the stored
                // ResponseType.
                this.RaiseExceptionIfNecessary();
                return ((ResponseType)(this.results[0]));
            }
        }
    }
}
