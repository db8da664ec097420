/*
 * Delivers the outcome of an asynchronous CheckAccountAvailability call to handlers of the
 * matching delegate type. The service reply is held in the first slot of results.
 */
namespace SyriRen.Werks.RemoteServices.com.selnevik.services_3.WerksService {
    
    public delegate void CheckAccountAvailabilityCompletedEventHandler(object sender, CheckAccountAvailabilityCompletedEventArgs e);
    
    public partial class CheckAccountAvailabilityCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal CheckAccountAvailabilityCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public AccountResponse Result {
            get {
                // Throws first if the call failed or was cancelled, so results is only read for a
                // call that finished.
                this.RaiseExceptionIfNecessary();
                return ((AccountResponse)(this.results[0]));
            }
        }
    }
}
