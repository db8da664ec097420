namespace SyriRen.Werks
{
    /// <summary>
    /// Reports startup progress on the splash screen.
    /// </summary>
    public interface ISplashScreenController
    {
        bool WantSplashScreen { get; set; }
        void ChangeProgressText(string text);
        void UpdateProgress(int progress, int totalProgress);
        /// <summary>
        /// Shows the text and moves the progress bar one step.
        /// </summary>
        void ChangeSplashTextAndProgress(string text);
    }
}
