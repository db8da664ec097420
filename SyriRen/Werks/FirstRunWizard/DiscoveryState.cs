namespace SyriRen.Werks.FirstRunWizard
{
    /// <summary>
    /// What the camera search shows for one camera slot.
    /// </summary>
    public enum DiscoveryState
    {
        NotFound,
        Indoor,
        IndoorNightVision,
        Outdoor
    }
}
