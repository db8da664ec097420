namespace SyriRen.Werks.CommonTypes
{
    /// <summary>
    /// Told when an object it watches has been created or is about to be destroyed.
    /// </summary>
    public interface IObjectCreateDestroyObserver
    {
        void NotifyObjectCreated(object sender, bool initialized);

        void NotifyObjectDestroying(object sender);
    }
}
