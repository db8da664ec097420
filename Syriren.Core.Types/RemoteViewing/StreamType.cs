using System.Xml.Serialization;



namespace Syriren.Core.Types.RemoteViewing
{
	/// <summary>
	/// NoStream is 0, so an unset stream type defaults to no stream.
	/// </summary>
	[XmlType(Namespace = "http://www.videovendor.example/schemas/WerksService/")]
	public enum StreamType
	{
		NoStream = 0,
		PushStream = 1,
		PullStream = 2,
		/// <summary>
		/// Names callers use for the streaming modes: a relayed stream is pushed to the relay, a
		/// direct one pulled from the listening port.
		/// </summary>
		NOT_STREAMING = NoStream,
		NotStreaming = NoStream,
		RELAYED = PushStream,
		DIRECT = PullStream,
	}
}
