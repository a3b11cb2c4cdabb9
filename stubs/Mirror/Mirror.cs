// Stand-in for Mirror, which can't be had here. The server and its client run in one process on the
// same objects, as in Mirror's host mode: the attributes only mark, a Command runs at once where it is
// called, and a SyncVar is read where it is written.
using System;
using UnityEngine;

namespace Mirror
{
    public class SyncVarAttribute : Attribute { }

    public class ServerAttribute : Attribute { }

    public class ClientAttribute : Attribute { }

    public class CommandAttribute : Attribute { }

    public class NetworkBehaviour : MonoBehaviour
    {
        // True on the client's own player. Mirror sets it when it spawns that player; here the scene's
        // builder does.
        public bool isLocalPlayer;

        public virtual void OnStartServer() { }

        public virtual void OnStartClient() { }
    }

    public class NetworkManager : MonoBehaviour
    {
        public void StartServer()
        {
            foreach (NetworkBehaviour behaviour in FindObjectsOfType<NetworkBehaviour>())
            {
                behaviour.OnStartServer();
            }
        }

        public void StartClient()
        {
            foreach (NetworkBehaviour behaviour in FindObjectsOfType<NetworkBehaviour>())
            {
                behaviour.OnStartClient();
            }
        }
    }
}
