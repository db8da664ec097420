/*
 * Declares an exception type that adds no members to Exception and offers three constructors:
 * message with inner exception, message only, or neither.
 */
using System;

namespace SyriRen.Werks
{
    public class WerksStartupException : Exception
    {
        public WerksStartupException(string message, Exception innerException) : base(message, innerException) { }
        public WerksStartupException(string message) : base(message) { }
        public WerksStartupException() { }
        
    }
}
