/*
 * Shows a tutorial arrow that swings back and forth along x. Create instantiates the prefab from
 * Resources and can parent it. Update then offsets imageArrow_ between defaultPos_.x and 0.3 units
 * beyond it.
 */
using UnityEngine;

public class CmpTutorialEmphasis : MonoBehaviour
{
    public static GameObject Create ( GameObject _parent )
    {
        GameObject objPrefab = ( GameObject )Resources.Load ( "Prefabs/Tutorial/TutorialEmphasis" );
        GameObject obj = ( GameObject )GameObject.Instantiate ( objPrefab, Vector3.zero, Quaternion.identity );
        if ( _parent != null ) {
            CmpTutorialEmphasis cmpEmphasis = obj.GetComponent<CmpTutorialEmphasis> ();
            // SetParent sets local position to zero and scale to one, whatever vectors are passed.
            cmpEmphasis.SetParent ( _parent, Vector3.zero, new Vector3 ( 1.0f, 1.0f, 1.0f ) );
        }

        return obj;
    }

    public GameObject imageArrow_;
    public Vector3 defaultPos_;
    float shakingWidth_ = 0.3f;
    private float actionStartTime_ = 0.0f;
    private float defaultSecond_ = 1.0f;
    private float second_ = 0.0f;
    private bool outSide_ = false;

    // Use this for initialization
    void Start ()
    {
        // Replaces any Inspector value, so the arrow always swings around (1, 0, -11).
        defaultPos_ = new Vector3 ( 1.0f, 0.0f, -11.0f );

        actionStartTime_ = 0;
        second_ = defaultSecond_;

        outSide_ = true;
    }

    // Update is called once per frame
    void Update ()
    {
        float deg = 0.0f;
        if ( outSide_ ) {
            // Each half-cycle lasts second_ seconds. Example: 0.5 s into an outward half, the
            // offset is 0.15 and the arrow sits at x 1.15.
            deg = Mathf.Lerp ( 0.0f, shakingWidth_, actionStartTime_ / second_ );
        } else {
            deg = Mathf.Lerp ( shakingWidth_, 0.0f, actionStartTime_ / second_ );
        }
        actionStartTime_ += Time.deltaTime;
        if ( actionStartTime_ >= second_ ) {
            // Flipping direction and restarting the timer gives a continuous back-and-forth.
            outSide_ = ( outSide_ ) ? false : true;
            actionStartTime_ = 0;
            second_ = defaultSecond_;

        }

        imageArrow_.transform.localPosition = new Vector3 ( defaultPos_.x + deg, defaultPos_.y, defaultPos_.z );
    }

    public void SetParent ( GameObject _parent, Vector3 _pos, Vector3 _scale )
    {
        this.gameObject.transform.parent = _parent.transform;
        this.transform.localPosition = Vector3.zero;
        this.transform.localScale = new Vector3 ( 1.0f, 1.0f, 1.0f );
    }
}
