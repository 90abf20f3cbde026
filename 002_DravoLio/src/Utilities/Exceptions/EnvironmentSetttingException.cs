using System;

namespace DravoLio.Utilities.Exceptions
{
    /// <summary>
    /// A failure while setting up the studio's environment at start-up.
    /// </summary>
    public class EnvironmentSetttingException : Exception
    {
        public EnvironmentSetttingException(string message) : base(message)
        {
        }
    }
}
