/*
 * Event data for a finished HelloWorld call, whose Result is the reply string kept in the first
 * entry of results.
 */
namespace SyriRen.Werks.RemoteServices.com.selnevik.services_3.WerksService {
    
    public delegate void HelloWorldCompletedEventHandler(object sender, HelloWorldCompletedEventArgs e);
    
    public partial class HelloWorldCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal HelloWorldCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public string Result {
            get {
                // Throws for a failed or cancelled call. A null first entry casts to a null string
                // rather than throwing.
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
}
