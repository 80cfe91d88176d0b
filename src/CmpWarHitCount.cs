/*
 * Counts hits, gives the scene bonus time on each call, and shows the count on a number display
 * that fades over TIMELEFT ms. AddCount treats its argument as the hits in one action: a single
 * hit adds DEFAULT_HIT_BOUNS_TIME, while extra hits add a growing combo bonus and raise the shown
 * count. Update drops the display back into place after each change and resets everything when the
 * fade runs out. Pause and Resume hold the fade timer.
 */
using UnityEngine;

public class CmpWarHitCount : MonoBehaviour
{
    public float DEFAULT_COMBO_BOUNS_TIME = 0.4f;
    public float DEFAULT_HIT_BOUNS_TIME = 0.2f;
	public int TIMELEFT = 3000;
	
	public CmpWarScene scene_;
	private int hitCount_;

	private int preHitCount;

	private TimeKeeper timeKeeper_;
	
	private bool changeMotion_;
	
	public CmpNumText num_;
	private float last_hitBonus_ = 0.0f;
	private float last_hitRate_ = 0.0f;
	// Use this for initialization
	void Start ()
	{
		timeKeeper_ = new TimeKeeper();
		SetActive(false);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if( changeMotion_ ){
			Vector3 pos = transform.localPosition;
			// Slides back toward local y 0 after the one-unit lift in AddCount. It stops when an
			// upward step leaves y below 0 and y is clamped there.
			if( pos.y > 0.0f )
			{
				pos.y -= Time.deltaTime * 10.0f;
			}else
			{
				pos.y += Time.deltaTime * 5.0f;
				if( pos.y < 0.0f )
				{
					pos.y = 0.0f;
					changeMotion_ = false;
				}
			}
			transform.localPosition = pos;
		}
		
		if(hitCount_ >= 1)
		{
			double timeLeft = timeKeeper_.GetTimeLeftMillis(TIMELEFT);
			if(timeLeft <= 0)
			{
				hitCount_ = 0;
				preHitCount = 0;
				SetActive(false);
			}
			else
			{
				// Alpha is the share of time left: 1500 ms left of 3000 gives 0.5.
				SetAlpha((float)(timeLeft / TIMELEFT));
			}
		}
	}
	
	public void Pause()
	{
		timeKeeper_.Pause();
	}
	
	public void Resume()
	{
		timeKeeper_.Resume();
	}
	
	private void SetAlpha(float _alpha)
	{
		SpriteRenderer[] spriteRenderers
			= transform.GetComponentsInChildren<SpriteRenderer>();
		foreach(var spriteRenderer in spriteRenderers)
		{
			Color color = spriteRenderer.color;
			color.a = _alpha;
			spriteRenderer.color = color;
		}
	}
	
	private void SetActive(bool _active)
	{
		gameObject.SetActive(_active);
		if(_active)
		{
			SetAlpha(1.0f);
		}
	}
	
	//_field: add point prefab
	public void AddCount(int _add, GameObject _field)
	{
		
		// A zero or negative count ends the combo at once and hides the display.
		if(_add <= 0)
		{
			hitCount_ = 0;
			preHitCount = 0;
			SetActive(false);
			return;
		}
		// The first hit of the call carries no combo, so _add now counts only the extra hits.
		_add--;

		
		
		if(_add > 0)
		{//連続

			//まだカウントが入ってない
			int after_count_ = hitCount_ + _add;
			if(after_count_ == 1){
				//2つ目の時は最小表示時間
				last_hitBonus_ = DEFAULT_COMBO_BOUNS_TIME;
				last_hitRate_ = 2.5f;

			}else{
				last_hitBonus_ *= last_hitRate_;

				last_hitRate_ = (last_hitRate_ - 1.0f) * 0.7f + 1.0f;
			}
			// Rounds to one decimal place, with halves away from zero, before the bonus reaches
			// the scene.
			float _after_hitBonus = (float)(System.Math.Round( (last_hitBonus_ * 10f) , System.MidpointRounding.AwayFromZero)/10);

			scene_.AddBonusTime(_after_hitBonus);
			TraceLogUtility.Log("AddCount.AddCount : is COMBO ");
		}
		else
		{
			scene_.AddBonusTime(DEFAULT_HIT_BOUNS_TIME);
			TraceLogUtility.Log("AddCount.AddCount : not COMBO ");
		}
		
		hitCount_ += _add;
		
		// Calls that leave the count unchanged, such as single hits, neither refresh the display
		// nor restart the fade.
		if(hitCount_ > 0 && hitCount_ != preHitCount)
		{
			//数値を代入
			if(hitCount_ >= 100)
			{
				num_.SetNum( 99 );
			}else
			{
				num_.SetNum( hitCount_ );
			}
			// Restarts the fade, lifts the display one unit, and starts the drop motion in Update.
			timeKeeper_.SetTime();
			changeMotion_ = true;
			SetActive(true);
			Vector3 pos = transform.localPosition;
			pos.y += 1;
			transform.localPosition = pos;

			if(_field != null){
				// Moves the parent onto the given field object, so the display follows the latest
				// hit.
				transform.parent.transform.position = _field.transform.position;
			}
			preHitCount = hitCount_;
		}

	}
	
	public int GetCount()
	{
		return hitCount_;
	}
}
