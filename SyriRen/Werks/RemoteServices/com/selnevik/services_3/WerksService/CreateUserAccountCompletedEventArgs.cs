/*
 * Hands the outcome of a finished CreateUserAccount call to its handlers. Result gives that
 * outcome as the AccountResponse found in the first entry of results.
 */
namespace SyriRen.Werks.RemoteServices.com.selnevik.services_3.WerksService {
    
    public delegate void CreateUserAccountCompletedEventHandler(object sender, CreateUserAccountCompletedEventArgs e);
    
    public partial class CreateUserAccountCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal CreateUserAccountCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public AccountResponse Result {
            get {
                // Reading Result after an error or a cancellation throws instead of returning a
                // value.
                this.RaiseExceptionIfNecessary();
                return ((AccountResponse)(this.results[0]));
            }
        }
    }
}
