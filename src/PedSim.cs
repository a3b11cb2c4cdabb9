using UnityEngine;

public class PedSim : MonoBehaviour {
    public GameObject obj;
    private SyncVars mSync;
    private Transform mTrans;
	// Use this for initialization
	void Start () {
        mSync = obj.GetComponent<SyncVars>();
        mTrans = this.gameObject.GetComponent<Transform>();
	}
	
	// Update is called once per frame
	void Update () {
     
        Vector3 pedloc = new Vector3(mSync.PedPos, 0.7f, 0);
        // Moves halfway to the target each frame, so the speed depends on frame rate. For example,
        // from x = 4 towards 0: 2, then 1, then 0.5.
        mTrans.SetPositionAndRotation(Vector3.Lerp(mTrans.position, pedloc, 0.5f), Quaternion.identity);
    }
}
