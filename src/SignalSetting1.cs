/*
 * Shows one signal light driven by the shared SyncVars state. Update recomputes Signal every frame
 * through LightSelect. Starting 1 s after Start, CarSignal applies that value every 0.3 s by
 * swapping the renderer's material and, unless the light is grey, making the stop and cross
 * materials blink.
 */
using UnityEngine;

public class SignalSetting1 : MonoBehaviour {
	public Material MatStop;
	public Material MatCross;
	public Material MatGrey;
	private Renderer mRenderer;
    

    /// <summary>
    /// Codes: 0 stop, 1 cross, 2 grey.
    /// </summary>
    private byte Signal = 2;

    public GameObject obj;
    private SyncVars mSync;
    public float cutvalueC;
    public float cutvalueS;
	// Use this for initialization
	void Start () {
        mSync = obj.GetComponent<SyncVars>();
        mRenderer = this.gameObject.GetComponent<Renderer>();
        InvokeRepeating(nameof(CarSignal), 1, 0.3f);

    }
	
	// Update is called once per frame
	void Update () {

        Signal = LightSelect(mSync.order1, mSync.order2, mSync.CAV1Pos, mSync.CAV2Pos, mSync.CAV3Pos, mSync.CAV4Pos);
    }


    void CarSignal()

    {

        switch (Signal)
        {

            case 0:
                if (mRenderer.sharedMaterial != MatStop)
                {
                    mRenderer.material = MatStop;
					
                }
                break;

            case 1:
                if (mRenderer.sharedMaterial != MatCross)
                {
                    mRenderer.material = MatCross;
					
                }
                break;

            case 2:
                if (mRenderer.sharedMaterial != MatGrey)
                {
                    mRenderer.material = MatGrey;
					
                }
                break;



        }

		// Each call flips both materials' _Cutoff between 0.128 and 1, where a value above 0.5
		// goes to 0.128. It changes the shared Material objects, so every renderer using them
		// blinks together.
		if(Signal != 2)
		{
				float cutoffCross = MatCross.GetFloat( "_Cutoff" );
				float cutoffStop = MatStop.GetFloat( "_Cutoff" );

				if( cutoffCross > 0.5f )
				{
					MatCross.SetFloat( "_Cutoff", 0.128f );
				}
				else
				{
					MatCross.SetFloat( "_Cutoff", 1 );
				}


				if( cutoffStop > 0.5f )
				{
					MatStop.SetFloat( "_Cutoff", 0.128f );
				}
				else
				{
					MatStop.SetFloat( "_Cutoff", 1 );
				}

				cutvalueC = cutoffCross;
				cutvalueS = cutoffStop;
		}
    }

  


    /// <summary>
    /// Gives grey (2) whenever _order1 is 3, otherwise green (1) if a branch matches and red (0) if
    /// none does. _order1 of 0, 1 or 2 needs no car, car1 or car2 above 5. _order2 of 0, 1 or 2
    /// needs no car, car3 or car4 below -5. Example: order1=2, order2=2, car2pos=7, car4pos=-8
    /// gives 1, while car4pos=-3 gives 0.
    /// </summary>
    byte LightSelect(byte _order1, byte _order2, float car1pos, float car2pos, float car3pos, float car4pos)
    {

        byte Signal;


        if (_order1 == 3)
        {//平时灰灯
            return 2;
        }
        else

            Signal = 0;//红灯

        if (((_order1 == 0) && (_order2 == 0)) || ((_order1 == 0) && (car3pos < -5) && (_order2 == 1)) || ((_order1 == 0) && (car4pos < -5) && (_order2 == 2)))
        {
            Signal = 1;//绿灯
        }

        if (((_order1 == 1) && (car1pos > 5) && (_order2 == 0)) || ((_order1 == 1) && (car1pos > 5) && (car3pos < -5) && (_order2 == 1)) || ((_order1 == 1) && (car1pos > 5) && (car4pos < -5) && (_order2 == 2)))
        {
            Signal = 1;//绿灯
        }

        if (((_order1 == 2) && (car2pos > 5) && (_order2 == 0)) || ((_order1 == 2) && (car2pos > 5) && (car3pos < -5) && (_order2 == 1)) || ((_order1 == 2) && (car2pos > 5) && (car4pos < -5) && (_order2 == 2)))
        {
            Signal = 1;//绿灯
        }

        return Signal;
    }


}
