namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// The kind of HomePlug AV adapter found on the local network. BaseStation and HSX name the
    /// same two PowerBridge types as Calbelia and HomePlugAV.
    /// </summary>
    public enum HomePlugAVDeviceType : int
    {
        None = 0,
        NotExist = None,
        NotPresent = None,
        Calbelia = 1,
        HomePlugAV = 2,
        BaseStation = Calbelia,
        HSX = HomePlugAV,
    }
}
