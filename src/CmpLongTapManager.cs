/*
 * Turns NGUI press and drag events into callbacks. A press fires tapDelegate_ and sets a deadline
 * 0.5 s ahead. A release before the deadline fires clickDelegate_. Once the deadline passes while
 * the press is held, longTappingDelegate_ repeats every 0.02 s. Dragging or disabling cancels the
 * press.
 */
using UnityEngine;

public class CmpLongTapManager : MonoBehaviour
{
	public delegate void OnTapDelegate();
	public delegate void OnClickDelegate();
	public delegate void OnLongTappedDelegate();
	public delegate void OnLongTappingDelegate();
	public static readonly float LONG_TAP_INTERVAL = 0.5f;	//!< 押し続ける時間(長押し状態)
	public static readonly float LONG_TAPPING_INTERVAL = 0.02f;	//!< 押し続ける時間(長押し持続)

	public CmpLongTapManager.OnTapDelegate tapDelegate_;
	public CmpLongTapManager.OnClickDelegate clickDelegate_;
	public CmpLongTapManager.OnLongTappedDelegate longTappedDelegate_;
	public CmpLongTapManager.OnLongTappingDelegate longTappingDelegate_;
	private bool isTap_;
	private bool isLongTapping_;
	private float longTapTime_;

	void OnDestory()
	{
		tapDelegate_ = null;
		clickDelegate_ = null;
		longTappedDelegate_ = null;
		longTappingDelegate_ = null;
	}
	// Use this for initialization
	void Start()
	{
		isTap_ = false;
		isLongTapping_ = false;
	}

	// Update is called once per frame
	void Update()
	{
		// Example: a press at t=1.0 sets the deadline to 1.5, and while it is held this fires at
		// about 1.5, 1.52, 1.54 and so on, limited by the frame rate.
		if( isTap_ && longTapTime_ < Time.realtimeSinceStartup ) {
			isLongTapping_ = true;
			if( longTappingDelegate_ != null ) {
				longTappingDelegate_();
			}
			longTapTime_ = Time.realtimeSinceStartup + LONG_TAPPING_INTERVAL;
		}
	}

	// 押した状態とそのフレイムで離した時、デリゲートからpressed = falseを受け取る
	void OnPress(bool _pressed)
	{
		// After long-tapping has started, a release fires neither callback. longTappedDelegate_ is
		// reached only when the release comes after the deadline but before Update has marked
		// long-tapping.
		if( isTap_ && isLongTapping_ == false ) {
			if (_pressed == false && longTapTime_ < Time.realtimeSinceStartup) {
				if( longTappedDelegate_ != null ) {
					longTappedDelegate_();
				}
			} else {
				if( clickDelegate_ != null ) {
					clickDelegate_();
				}
			}
		}

		isTap_ = _pressed;
		if (isTap_) {
			// 押し続けている時間
			if( tapDelegate_ != null ) {
				tapDelegate_();
			}
			longTapTime_ = Time.realtimeSinceStartup + LONG_TAP_INTERVAL;
		} else {
			isLongTapping_ = false;
		}
	}

	void OnDrag(Vector2 delta)
	{
		isTap_ = false;
		isLongTapping_ = false;
	}
	
	//! 画面に表示されてない時に呼ばれる
	void OnDisable()
	{
		isTap_ = false;
		isLongTapping_ = false;
	}
}
