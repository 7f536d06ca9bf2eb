// Stand-in for Photon PUN, the game's multiplayer network: the current room, set by the host part.
namespace Photon.Realtime
{
    public class Room
    {
        public string Name;
    }
}

namespace Photon.Pun
{
    public static class PhotonNetwork
    {
        public static Photon.Realtime.Room CurrentRoom;
    }
}
