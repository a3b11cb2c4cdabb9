/*
 * Mirror player object whose local client reports the main camera's x position every 0.1 s through
 * a command. The server writes that value into the shared SyncVars object's PedPos, and Mirror
 * replicates it to every client.
 */
using UnityEngine;
using Mirror;

public class EmptyPlayer : NetworkBehaviour
{
    SyncVars mSync;
    Transform mTrans;

    [Server]
    public override void OnStartServer()
    {
        Invoke(nameof(GetObj), 0.1f);
    }

    void GetObj()
    {
        mSync = GameObject.Find("SyncVars").GetComponent<SyncVars>();
    }

    [Client]
    public override void OnStartClient()

    {
        // Each client sends from its own player only: it has no authority over the others.
        if (!isLocalPlayer)
        {
            return;
        }
        mTrans = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Transform>();
        InvokeRepeating(nameof(ChangeValue), 0.3f, 0.1f);
    }

    void ChangeValue()
    {
      
        CmdChangePedPos(mTrans.position.x);


    }
    [Command]
    public void CmdChangePedPos(float value)
    {
        // Runs on the server and relies on GetObj having set mSync, which happens 0.1 s after the
        // server starts.
        mSync.PedPos = value;
    }
}
