namespace SyriRen.Werks
{
    /// <summary>
    /// Index field of a saved settings line that applies to both sides alike.
    /// </summary>
    public enum RightSide
    {
        Both
    }
}
