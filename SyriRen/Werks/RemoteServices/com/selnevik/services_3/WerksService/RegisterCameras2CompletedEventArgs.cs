/*
 * Event data for a finished RegisterCameras2 call. Result is this namespace's ResponseType, not
 * the ConnectionTest enum that has the same name.
 */
namespace SyriRen.Werks.RemoteServices.com.selnevik.services_3.WerksService {
    
    public delegate void RegisterCameras2CompletedEventHandler(object sender, RegisterCameras2CompletedEventArgs e);
    
    public partial class RegisterCameras2CompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal RegisterCameras2CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public ResponseType Result {
            get {
                // Error or cancellation of the call is rethrown here, before results[0] is
                // unboxed.
                this.RaiseExceptionIfNecessary();
                return ((ResponseType)(this.results[0]));
            }
        }
    }
}
