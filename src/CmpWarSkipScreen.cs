/*
 * Relays the skip dialog's yes, no and back buttons to the war scene. Back also starts TimeKeeper
 * before going to the territory screen, and it does so even when no scene is set.
 */
using UnityEngine;

public class CmpWarSkipScreen : MonoBehaviour
{
    public CmpWarScene scene_;

    private void OnDestroy()
    {
        scene_ = null;
    }

	// Use this for initialization
	private void Start ()
    {

    }

    // Update is called once per frame
    private void Update()
    {
        
    }

    public void OnTapBtnSkip_Yes(){

        if( scene_ ){
           scene_.OnTapBtnSkip_Yes();
        }
    }

    public void OnTapBtnSkip_No(){

        if( scene_ ){
           scene_.OnTapBtnSkip_No();
        }
    }

    public void OnTapBtnSkip_Back(){
        TimeKeeper.Start();
        if( scene_ ){
            scene_.GotoTeritoryScreen(false);
        }
    }
}
