/*
 * Shows a tutorial arrow that swings horizontally out 25 units from its base position and back,
 * one second each way. Create loads and instantiates the prefab and parents it when a parent is
 * given. SetCursolPos moves the base position.
 */
using UnityEngine;

public class CmpTutorialEmphasisNgUi : MonoBehaviour
{
	public GameObject imageArrow_;
	public Vector3 defaultPos_;
	private float shakingWidth_ = 25f;
	private float actionStartTime_;
	private float defaultSecond_ = 1f;
	private float second_;
	private bool outSide_;

	public static GameObject Create(GameObject _parent)
	{
		GameObject res = (GameObject)Resources.Load("Prefabs/Tutorial/TutorialEmphasisNgUi");
		GameObject obj = (GameObject)Instantiate(res, Vector3.zero, Quaternion.identity);
		if (_parent != null) {
			CmpTutorialEmphasisNgUi createObj = obj.GetComponent<CmpTutorialEmphasisNgUi> ();
			createObj.SetParent (_parent, Vector3.zero, new Vector3 (1, 1, 1));
		}
		return obj;
	}

	// Use this for initialization
	void Start ()
	{
		// Start overwrites defaultPos_ with the arrow's current position, so a SetCursolPos call
		// made before Start has no lasting effect.
		defaultPos_ = imageArrow_.transform.localPosition;
		actionStartTime_ = 0f;
		second_ = defaultSecond_;
		outSide_ = true;
	}

	// Update is called once per frame
	void Update ()
	{
		float shakingWidth = 0f;
		if (outSide_) {
			// Example: 0.5 s into the outward swing the offset is 12.5, and the inward swing
			// brings it back from 25 to 0; the arrow's z is always set to 0.
			shakingWidth = Mathf.Lerp (0, shakingWidth_, actionStartTime_ / second_);
		} else {
			shakingWidth = Mathf.Lerp (shakingWidth_, 0, actionStartTime_ / second_);
		}
		actionStartTime_ += Time.deltaTime;
		if (actionStartTime_ >= second_) {
			outSide_ = outSide_ ? false : true;
			actionStartTime_ = 0f;
			second_ = defaultSecond_;
		}
		imageArrow_.transform.localPosition = new Vector3 (defaultPos_.x + shakingWidth,defaultPos_.y,0);

	}


	public void SetParent(GameObject _parent,Vector3 _pos,Vector3 _scale)
	{
		this.gameObject.transform.parent = _parent.transform;
		transform.localPosition = Vector3.zero;
		transform.localScale = new Vector3 (1, 1, 1);
	}

	public void SetCursolPos(Vector3 _pos)
	{
		defaultPos_ = _pos;
	}

}
