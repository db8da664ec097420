using System.Xml.Serialization;

namespace Syriren.Core.Types.RemoteViewing
{
	/// <summary>
	/// XmlSerializer writes enum members by name in this schema namespace, so renaming a member
	/// changes the XML text.
	/// </summary>
	[XmlType(Namespace = "http://www.videovendor.example/schemas/WerksService/")]
	public enum StreamFunctionType
	{
		SingleCamera = 0,
		CycleCameras = 1,
		HollywoodSquares = 2,
		Files = 3,
		SmartCycle = 4,
		/// <summary>
		/// Recorded viewing, the name callers use for playing files.
		/// </summary>
		RECORD = Files,
	}
}
