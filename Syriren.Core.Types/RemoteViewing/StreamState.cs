/*
 * Stream lifecycle states for XML exchange, where -1 marks an error and 0 to 2 mark progress.
 */
using System.Xml.Serialization;



namespace Syriren.Core.Types.RemoteViewing
{
	[XmlType(Namespace = "http://www.videovendor.example/schemas/WerksService/")]
	public enum StreamState
	{
		Error = -1,
		Waiting = 0,
		Stream = 1,
		Finished = 2
	}
}
