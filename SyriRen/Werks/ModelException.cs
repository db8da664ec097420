using System;

namespace SyriRen.Werks
{
    /// <summary>
    /// A failure of a model operation that carries a message to show to the user.
    /// </summary>
    public class ModelException : Exception
    {
        public ModelException(string message, string userMessage)
            : base(message)
        {
            UserMessage = userMessage;
        }

        public ModelException(string message, string userMessage, Exception innerException)
            : base(message, innerException)
        {
            UserMessage = userMessage;
        }

        /// <summary>
        /// The message for the user, in the user's language.
        /// </summary>
        public string UserMessage { get; private set; }
    }
}
