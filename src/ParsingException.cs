/*
 * Exception type that carries only a message passed to Exception.
 */
using System;

namespace BelneLia.TorroRex.ExternalAssaySupport
{
    public class ParsingException : Exception
    {
        public ParsingException(String msg)
            : base(msg)
        {
        }
    }
}
