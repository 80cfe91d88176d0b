/*
 * Shows an ability's name and description in a framed strip, and scrolls the text sideways in a
 * loop when it is wider than the space between anchorLeft_ and anchorRight_. SetActionInfo sets
 * the labels and starts SetSize. Over two frames SetSize sizes the container, the frame and the
 * clip panel, then switches state_ to Anim. Update moves the container only in that state and only
 * when isSizeOver_ is set.
 */
using UnityEngine;
using System.Collections;

public class CmpActionInfo : MonoBehaviour 
{
	//--------------------------------------
	public UISprite frameSprite_;
	private UIWidget frameWidget_;	

	public UIScrollView scrollView_;
	private UIPanel scrollPanel_;	

	public UIWidget container_;
	public UILabel nameLabel_;
	public UILabel infoLabel_;

	public GameObject anchorRight_;
	public GameObject anchorLeft_;
	/// <summary>
	/// Distance between the two anchors, floored. It stays 0 if either anchor is missing, and then
	/// every text counts as too wide.
	/// </summary>
	private int maxWidth_;
	private int containerWidth_;

	public float scrollSpeed_;

	private enum ChangeState : int
	{
		Idle,
		Change,
		Resize,
		Anim,
	};
	private ChangeState state_;

	private bool isSizeOver_;

	private float animCounter_;
	private Vector3 tempContainerPos_;
	private float basePos_;

	public CmpUITweenControl tweenControl_;


	void OnDestroy()
	{
		frameSprite_ = null;
		frameWidget_ = null;
		scrollView_ = null;
		scrollPanel_ = null;
		container_ = null;
		nameLabel_ = null;
		infoLabel_ = null;
		anchorRight_ = null;
		anchorLeft_ = null;
		tweenControl_ = null;
	}
	private void Awake()
	{
		// 他のコンポーネント取得.
		scrollPanel_ = scrollView_.GetComponent< UIPanel >();
		frameWidget_ = frameSprite_.GetComponent< UIWidget >();
	}
	// Use this for initialization
	void Start () 
	{
		// 幅計算.
		if( anchorLeft_ != null && anchorRight_ != null )
		{
			float x1 = anchorRight_.transform.localPosition.x;
			float x2 = anchorLeft_.transform.localPosition.x;
			maxWidth_ = Mathf.FloorToInt( x1 - x2 );
		}

		state_ = ChangeState.Idle;
		isSizeOver_ = false;

		SetVisible( false );
	}

	void Update()
	{
		switch( state_ )
		{
		case ChangeState.Idle:
			break;
		case ChangeState.Change:
			break;
		case ChangeState.Resize:
			
			// Held at zero while SetSize is waiting, so each new text starts scrolling from its
			// beginning.
			animCounter_ = 0;
			basePos_ = 0;
			break;
		case ChangeState.Anim:
			if( isSizeOver_ )
			{
				// The counter grows by containerWidth_ / scrollSpeed_ per second of unscaled time.
				// Example with W = 300 and scrollSpeed_ = 5: the first pass moves x from 0 to -300
				// in 5 s. basePos_ then becomes 300, and each later pass moves x from 300 to -300
				// in 10 s, so the text re-enters from the right.
				animCounter_ += ( containerWidth_ / scrollSpeed_ ) * Time.unscaledDeltaTime;
				if( containerWidth_ + basePos_ < animCounter_ )
				{
					animCounter_ = 0;
					basePos_ = containerWidth_;
				}

				float x = -animCounter_ + basePos_;
				TraceLogUtility.Log( "x="+x );
				if( scrollView_ )
				{
					Vector3 pos = container_.transform.localPosition;
					// Offsets the container from the position recorded when the animation started.
					pos.x = tempContainerPos_.x + x;
					container_.transform.localPosition = pos;
				}
			}
			break;
		}
	}

	// アビリティ情報取得.
	public void SetActionInfo( string _name, string _info )
	{
		state_ = ChangeState.Change;

		nameLabel_.text = _name;
		string info = string.Format( ":　{0}", _info );
		infoLabel_.text = info;

		SetVisible( true );

		// Widths are estimated at 22 units per character, not measured from the text.
		infoLabel_.width = (22*info.Length);
		nameLabel_.width = (22*_name.Length);

		Vector3 pos = nameLabel_.transform.localPosition;
		// Places the name to the left of the info text, with a 48-unit gap.
		pos.x = -1 * ( infoLabel_.width + 48 );
		nameLabel_.transform.localPosition = pos;

		StartCoroutine( "SetSize" );
	}

	/// 大きさの調整.
	IEnumerator SetSize()
	{
		state_ = ChangeState.Resize;

		// One frame passes before sizing, so the label changes are in place first.
		yield return 0;

		// コンテナの大きさをwidthとする.
		container_.width = nameLabel_.width + infoLabel_.width + 48;
		containerWidth_ = container_.width;
		// The frame gets 70 units of padding, capped at maxWidth_. Hitting that cap is what turns
		// scrolling on.
		int width = container_.width + 70;
		int height = 0;

		// 最大の幅を超えないようにする.
		if( maxWidth_ < width )
		{
			width = maxWidth_;
			isSizeOver_ = true;
		}
		else
		{
			isSizeOver_ = false;
		}

		if( frameWidget_ )
		{
			height = frameWidget_.height;
			frameWidget_.SetDimensions( width, height );
		}

		if( scrollPanel_ )
		{
			// The clip region follows the frame width and has a fixed height of 48.
			scrollPanel_.SetRect( -( width - 16f ) / 2f, 0, width - 64, 48 );
		}

		if( scrollView_ )
		{
			scrollView_.ResetPosition();
		}

		yield return 0;

		// After one more frame, the container position left by ResetPosition becomes the scroll
		// origin.
		tempContainerPos_ = container_.transform.localPosition;

		state_ = ChangeState.Anim;
	}

	// 可視化の設定.
	public void SetVisible( bool _isVisible )
	{
		// If both labels are empty the strip is hidden whatever was asked. Only the frame's alpha
		// changes here.
		if( string.IsNullOrEmpty( nameLabel_.text ) && string.IsNullOrEmpty( infoLabel_.text ) )
		{
			_isVisible = false;
		}

		if( frameSprite_ != null )
		{
			Color c = frameSprite_.color;

			if( _isVisible )
			{
				c.a = 1;
			}
			else
			{
				c.a = 0;
			}

			frameSprite_.color = c;
		}
	}

	// アニメーション設定.
	public void SetAnimation( bool _play, bool _skip = false )
	{
		if( tweenControl_ )
		{
			if( _skip )
			{
				tweenControl_.Skip( _play );
			}
			else
			{
				tweenControl_.Play( _play );
			}
		}
	}
}
