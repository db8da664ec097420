namespace SyriRen.Werks.RemoteServices.com.selnevik.services_3.WerksService {
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.selnevik.com/schemas/werksservice/")]
    public partial class HeartbeatResponseType2 {
    }
}
