/*
 * Event data for a finished RequestAuthTicket call. Result is the string held in the first entry
 * of results.
 */
namespace SyriRen.Werks.RemoteServices.com.selnevik.services_3.WerksService {
    
    public delegate void RequestAuthTicketCompletedEventHandler(object sender, RequestAuthTicketCompletedEventArgs e);
    
    public partial class RequestAuthTicketCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal RequestAuthTicketCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public string Result {
            get {
                // Error or cancellation of the call is raised here before the string cast is done.
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
}
