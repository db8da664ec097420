/*
 * Event data for a finished CheckAccountValidity call: the handler delegate, plus an args class
 * whose Result unboxes the AccountResponse stored in results[0].
 */
namespace SyriRen.Werks.RemoteServices.com.selnevik.services_3.WerksService {
    
    public delegate void CheckAccountValidityCompletedEventHandler(object sender, CheckAccountValidityCompletedEventArgs e);
    
    public partial class CheckAccountValidityCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal CheckAccountValidityCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public AccountResponse Result {
            get {
                // RaiseExceptionIfNecessary rethrows the call's error, or reports a cancellation,
                // before results is touched.
                this.RaiseExceptionIfNecessary();
                return ((AccountResponse)(this.results[0]));
            }
        }
    }
}
