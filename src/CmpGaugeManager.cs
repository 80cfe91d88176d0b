/*
 * Animates two sprites, GaugeTop and GaugeBottom, sliding apart vertically and reports when they
 * are fully open. Awake finds them among the direct children, OnEnable hides them, and SetData or
 * OpenGauge shows them and sets the phase to Open. Update then moves them each frame until both
 * pass ±gaugeOpenMax_, snaps them into place, calls the stored callback once and switches to End.
 */
using UnityEngine;

public class CmpGaugeManager : MonoBehaviour
{
	//! ゲージGo時のデリゲート
	public delegate void EndGauge();
	//! ゲージGo時のデリゲート
	private CmpGaugeManager.EndGauge endGaugeOpen_;

	//! @breif 更新状態
	private enum Phase
	{
		Begin,
		Open,
		End,
	}
	//! @brief 更新状態
	private CmpGaugeManager.Phase phase_;

	//! ゲージ置き場
	private UISprite gaugeTop_;
	private UISprite gaugeBottom_;

	//! ゲージがGoするスピード
	[SerializeField]
	private float gaugeOpenSpeed_ = 1000f;
	//! ゲージがGoする境界
	[SerializeField]
	private float gaugeOpenMax_ = 200f;

	// Use this for initialization
	void Awake()
	{
		Transform child = this.gameObject.transform.FindChild ("GaugeTop");
		Transform child2 = this.gameObject.transform.FindChild ("GaugeBottom");

		gaugeTop_ = child.GetComponent<UISprite>();
		gaugeBottom_ = child2.GetComponent<UISprite>();
		phase_ = CmpGaugeManager.Phase.Begin;
	}

	//! アクティブ時
	void OnEnable()
	{
		// ゲージの非表示化
		gaugeTop_.gameObject.SetActive( false );
		gaugeBottom_.gameObject.SetActive( false );
	}
	
	// Use this for initialization
	void Start()
	{

	}
	
	// Update is called once per frame
	void Update()
	{
		switch( phase_ ) {
		case CmpGaugeManager.Phase.Begin:
			break;
		case CmpGaugeManager.Phase.Open:
			{
				// ゲージが開ききる処理
				Vector3 posTop = gaugeTop_.transform.localPosition;
				Vector3 posBottom = gaugeBottom_.transform.localPosition;

				// ゲージを上下に移動させる
				posTop.y += gaugeOpenSpeed_ * Time.deltaTime;
				posBottom.y -= gaugeOpenSpeed_ * Time.deltaTime;
				
				gaugeTop_.transform.localPosition = posTop;
				gaugeBottom_.transform.localPosition = posBottom;
				// 完了処理
				if (gaugeTop_.transform.localPosition.y >= gaugeOpenMax_ &&
				    gaugeBottom_.transform.localPosition.y <= -gaugeOpenMax_) {
					
					// Snapping removes the last frame's overshoot, so both rest exactly at
					// ±gaugeOpenMax_.
					posTop.y = gaugeOpenMax_;
					posBottom.y = -gaugeOpenMax_;
					gaugeTop_.transform.localPosition = posTop;
					gaugeBottom_.transform.localPosition = posBottom;

					// The callback runs while phase_ is still Open.
					if (endGaugeOpen_ != null) {
						endGaugeOpen_();
					}
					phase_ = CmpGaugeManager.Phase.End;
				}
			}
			break;
		case CmpGaugeManager.Phase.End:
			break;
		}
	}

	//! 委譲、ゲージ開始
	public void SetData(CmpGaugeManager.EndGauge _del)
	{
		endGaugeOpen_ = _del;
		
		gaugeTop_.gameObject.SetActive( true );
		gaugeBottom_.gameObject.SetActive( true );
		phase_ = CmpGaugeManager.Phase.Open;
	}
	
	//! ゲージ開始
	public void OpenGauge()
	{
		// Behaves like SetData but keeps whatever callback was stored before.
		gaugeTop_.gameObject.SetActive( true );
		gaugeBottom_.gameObject.SetActive( true );
		phase_ = CmpGaugeManager.Phase.Open;
	}
}
