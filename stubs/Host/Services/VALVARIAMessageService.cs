// Stand-in for the host's message service (VALVARIA.UI.Infrastructure): the host shows a message
// to the user; the stand-in writes it to the console and keeps it in a list.
using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.Utility
{
    public static class VALVARIAMessageService
    {
        /// <summary>
        /// Reports a message to the user.
        /// </summary>
        public static void HandleMessage(string message)
        {
            Console.WriteLine(message);
            LoggingService.VALVARIAMessageLog.Messages.Add(message);
        }
    }
}

namespace BelneLia.TorroRex.Utility.LoggingService
{
    /// <summary>
    /// The messages reported so far.
    /// </summary>
    public static class VALVARIAMessageLog
    {
        public static readonly List<string> Messages = new List<string>();
    }
}
