/*
 * Holds the replicated simulation state on the server. Each server frame it eases the four vehicle
 * positions toward the UDP component's latest values and copies the two order bytes, and Mirror
 * sends the changes to clients.
 */
using UnityEngine;
using Mirror;

/* 	
	Documentation: https://mirror-networking.com/docs/Guides/SyncVars.html
	API Reference: https://mirror-networking.com/docs/api/Mirror.SyncVarAttribute.html
*/

public class SyncVars : NetworkBehaviour
{
    UDP mUDP;

    [SyncVar] public float CAV1Pos = -50;
    [SyncVar] public float CAV2Pos = -100;

    [SyncVar] public float CAV3Pos = 50;
    [SyncVar] public float CAV4Pos = 100;

    [SyncVar] public byte order1 = 3;
    [SyncVar] public byte order2 = 3;

    [SyncVar] public float PedPos = 4f;

    [Server]
    void Start()
    {
        mUDP = GameObject.Find("UDP").GetComponent<UDP>();
    }

    [Server]
    void Update()
    {
        // Moves 20% of the remaining gap each frame, so -50 heading toward 0 becomes -40.
        CAV1Pos = Mathf.Lerp(CAV1Pos, mUDP.ConvertedData[1], 0.2f);
        CAV2Pos = Mathf.Lerp(CAV2Pos, mUDP.ConvertedData[2], 0.2f);

        CAV3Pos = Mathf.Lerp(CAV3Pos, mUDP.ConvertedData[3], 0.2f);
        CAV4Pos = Mathf.Lerp(CAV4Pos, mUDP.ConvertedData[4], 0.2f);

        order1 = mUDP.order[0];
        order2 = mUDP.order[1];
    }
}
