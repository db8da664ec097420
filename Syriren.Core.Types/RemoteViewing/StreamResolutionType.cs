/*
 * Three stream resolution choices, written to XML under the service's schema namespace.
 */
using System.Xml.Serialization;

namespace Syriren.Core.Types.RemoteViewing
{
	[XmlType(Namespace = "http://www.videovendor.example/schemas/WerksService/")]
	public enum StreamResolutionType
	{
		VGA = 0,
		QVGA = 1,
		SQVGA = 2
	}
}
