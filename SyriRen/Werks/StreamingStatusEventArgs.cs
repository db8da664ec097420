using System;
using Syriren.Core.Types.RemoteViewing;

namespace SyriRen.Werks
{
    /// <summary>
    /// The format and type of the remote viewing stream after it changed.
    /// </summary>
    public class StreamingStatusEventArgs : EventArgs
    {
        public StreamingStatusEventArgs(StreamFunctionType formatOfStream, StreamType typeOfStream)
        {
            FormatOfStream = formatOfStream;
            TypeOfStream = typeOfStream;
        }

        public StreamFunctionType FormatOfStream { get; private set; }

        public StreamType TypeOfStream { get; private set; }
    }
}
