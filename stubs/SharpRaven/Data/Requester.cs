// Stand-in for SharpRaven's Requester: the request about to be sent, handed to RavenClient.BeforeSend.
namespace SharpRaven.Data
{
    public class Requester
    {
        public Requester(JsonPacket packet)
        {
            Packet = packet;
        }

        public JsonPacket Packet { get; }
    }
}
