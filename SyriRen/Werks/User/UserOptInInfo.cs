/*
 * Pairs an opt-in identifier with its boolean choice, and can be built empty, from both values, or
 * as a copy of another instance.
 */
namespace SyriRen.Werks.User
{
    public class UserOptInInfo
    {
        public UserOptInInfo()
        {
        }

        public UserOptInInfo(string optInId, bool optInValue)
        {
            OptInId = optInId;
            OptInValue = optInValue;
        }

        /// <summary>
        /// Copies both values into a new object, so later edits to the copy leave the source
        /// unchanged. A null argument throws NullReferenceException when its properties are read.
        /// </summary>
        public UserOptInInfo(UserOptInInfo userOptIn)
            : this(userOptIn.OptInId, userOptIn.OptInValue)
        {
        }

        public string OptInId {get; set;}
        public bool OptInValue { get; set; }
    }
}
