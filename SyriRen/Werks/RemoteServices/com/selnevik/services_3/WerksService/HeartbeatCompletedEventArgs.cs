/*
 * Event data for a finished Heartbeat call. Result casts the first entry of results to
 * HeartbeatResponseType2 rather than to a response enum.
 */
namespace SyriRen.Werks.RemoteServices.com.selnevik.services_3.WerksService {
    
    public delegate void HeartbeatCompletedEventHandler(object sender, HeartbeatCompletedEventArgs e);
    
    public partial class HeartbeatCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal HeartbeatCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public HeartbeatResponseType2 Result {
            get {
                // Any error or cancellation of the call surfaces here as an exception, before the
                // cast runs.
                this.RaiseExceptionIfNecessary();
                return ((HeartbeatResponseType2)(this.results[0]));
            }
        }
    }
}
