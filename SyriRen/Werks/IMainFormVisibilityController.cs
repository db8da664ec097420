/*
 * Show, hide, logout and shutdown requests; AllowExitOrHide returns a bool together with an
 * explanation string.
 */
namespace SyriRen.Werks
{
    public interface IMainFormVisibilityController
    {
        bool UserRequestedLogout();
        void UserRequestedShow();

        bool bRestartRequest { get; set; }
        bool bKeepHidden { get; set; }

        void UserRequestedHide();
        void ShutDown(bool p);
        bool AllowExitOrHide(out string explanation);
    }
}
