/*
 * Event data for a finished SetOffline call. Result unboxes the ResponseType held in the first
 * entry of results.
 */
namespace SyriRen.Werks.RemoteServices.com.selnevik.services_3.WerksService {
    
    public delegate void SetOfflineCompletedEventHandler(object sender, SetOfflineCompletedEventArgs e);
    
    public partial class SetOfflineCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal SetOfflineCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public ResponseType Result {
            get {
                // Throws for a failed or cancelled call, so a caller that handles only the
                // ResponseType must still catch that exception.
                this.RaiseExceptionIfNecessary();
                return ((ResponseType)(this.results[0]));
            }
        }
    }
}
