using UnityEngine;

/// <summary>
/// Moves this object along z only, following CAV3Pos. The x, y and rotation set in the scene are
/// kept. obj must carry a SyncVars component, or Start fails.
/// </summary>
public class CAV3Move : MonoBehaviour {

	private SyncVars mSync;
	private Transform mTrans;
	public GameObject obj;

	// Use this for initialization
	void Start () {
        mTrans = this.gameObject.GetComponent<Transform>();
        mSync =  obj.GetComponent<SyncVars>();
	}

	// Update is called once per frame
	void Update () {
        // Only z comes from the synced value, so the vehicle stays in its lane.
        Vector3 Cavloc = new Vector3(mTrans.position.x, mTrans.position.y, mSync.CAV3Pos);
        mTrans.SetPositionAndRotation(Cavloc, mTrans.rotation);
	}
}
