using UnityEngine;
using Mirror;

public class MirrorStart : MonoBehaviour
{
    NetworkManager manager;
    // Start is called before the first frame update
    void Start()
    {
        manager = GetComponent<NetworkManager>();
        // This only starts a client. The server has to be started somewhere else.
        manager.StartClient();
    }

}
