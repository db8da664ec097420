using System.IO;

namespace SyriRen.Werks
{
    /// <summary>
    /// An object that writes its state to the state file and reads it back.
    /// </summary>
    public interface IPersistentStateController
    {
        void SaveState(StreamWriter sw);

        void RestoreState(StreamReader sr);
    }
}
