/*
 * Event data for a finished UpdateCameras call. Result unboxes the ResponseType in the first entry
 * of results.
 */
namespace SyriRen.Werks.RemoteServices.com.selnevik.services_3.WerksService {
    
    public delegate void UpdateCamerasCompletedEventHandler(object sender, UpdateCamerasCompletedEventArgs e);
    
    public partial class UpdateCamerasCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal UpdateCamerasCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public ResponseType Result {
            get {
                // Throws when the call failed or was cancelled instead of returning a code.
                this.RaiseExceptionIfNecessary();
                return ((ResponseType)(this.results[0]));
            }
        }
    }
}
