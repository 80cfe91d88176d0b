/*
 * Drives one Animator effect so it can be replayed on demand and report its end. Setting must come
 * first: it records the current state and hides the effect. RequestPlay enables the animator and
 * flags a restart, which the next Update performs. Later Updates watch layer 0, and once
 * normalizedTime reaches 1 they hide the effect and call finishDelegate_.
 */
using UnityEngine;

public class CmpHuntingAnim : MonoBehaviour
{
	private bool isActive_;			// ロード中もアクティブ.
	private bool isUse_;			// 再生中はtrue
	private int stateNameHash_;

	private bool requestPlay_;
	private Animator anim_;
	private Transform transform_;

	public delegate void OnFinishDelegate();
	public OnFinishDelegate finishDelegate_;

	void OnDestroy()
	{
		this.anim_ = null;
		this.transform_ = null;
		this.finishDelegate_ = null;
	}

	void Start () {
	}

	public bool IsUse
	{
		get { return this.isUse_; }
	}

	// Update is called once per frame
	void Update ()
	{
		// Returning right after Play leaves the finish check for a later frame, when the animator
		// has applied the restart at time 0.
		if(this.requestPlay_) {
			Play();
			this.requestPlay_ = false;
			return;
		}

		// ロード中は再生可能にしない.
		if(this.anim_ == null || !this.isActive_) {
			return;
		}

		if(this.anim_ != null) 
		{
			//先ずは設定されているレイヤーのステート情報が欲しいね。
			AnimatorStateInfo state = this.anim_.GetCurrentAnimatorStateInfo(0);
			if (1.0f <= state.normalizedTime) {
				this.isActive_ = false;
				this.anim_.enabled = false;
				if(this.transform_)
				{
					this.transform_.gameObject.SetActive(false);
				}

				if(this.finishDelegate_ != null)
				{
					this.finishDelegate_();
				}
				// isUse_ is cleared only after the callback, so IsUse still reads true inside
				// finishDelegate_.
				this.isUse_ = false;
			}
		}
	}

	public void Setting(Animator _animator, Transform _transfrom)
	{
		this.anim_ = _animator;
		this.transform_ = _transfrom;
		this.stateNameHash_ = this.anim_.GetCurrentAnimatorStateInfo(0).shortNameHash;
		this.anim_.enabled = false;
		this.transform_.gameObject.SetActive(false);
	}

	private void Play()
	{
		if(this.anim_) {
			this.anim_.Play(this.stateNameHash_, 0, 0f);
		}
		if(this.transform_ != null)
		{
			this.transform_.gameObject.SetActive(true);
		}
		this.isActive_ = true;
	}

	public void RequestPlay()
	{
		this.requestPlay_ = true;
		if(this.anim_)
		{
			this.anim_.enabled = true;
		}
		this.isUse_ = true;
	}


}
