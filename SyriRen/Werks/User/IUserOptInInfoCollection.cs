using System.Collections.Generic;

namespace SyriRen.Werks.User
{
    /// <summary>
    /// The user's opt-in choices.
    /// </summary>
    public interface IUserOptInInfoCollection : IList<UserOptInInfo>
    {
    }
}
