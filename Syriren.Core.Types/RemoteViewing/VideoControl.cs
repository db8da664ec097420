/*
 * Playback commands for a video stream, serialized to XML under the service schema namespace and
 * numbered from zero.
 */
using System.Xml.Serialization;



namespace Syriren.Core.Types.RemoteViewing
{
	[XmlType(Namespace = "http://www.videovendor.example/schemas/WerksService/")]
	public enum VideoControl
	{
		Play = 0,
		Stop = 1,
		Pause = 2,
		SkipForward = 3,
		SkipBackward = 4,
		StepForward = 5,
		StepBackward = 6
	}
}
