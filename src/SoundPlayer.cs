/*
 * Plays BGM and SE on AudioSource objects supplied by the caller, using clip dictionaries handed
 * over through LoadSetBGM and LoadSetSE. There is at most one current BGM and one older BGM fading
 * out. playBGM and stopBGM move the current track into the fade-out slot. Fades advance only when
 * updataBGM is called, using unscaled time so they keep moving while Time.timeScale is 0. SE
 * sources are tracked so that volume changes reach them, and updataSE drops those that have
 * finished.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// サウンド操作クラス
/// SoundManager が用意した AudioSource で BGM (フェード付き) と SE を鳴らす
/// </summary>
public class SoundPlayer
{
	#region Field

	// 読み込み済みのサウンド (SoundManager と共有).
	private Dictionary<string, AudioClipInfo> clipsBGM_ = null;
	private Dictionary<string, AudioClipInfo> clipsSE_ = null;

	// 音量.
	private float volumeBGM_ = 1.0f;
	private float volumeSE_ = 1.0f;

	// 再生中のBGM.
	private AudioSource currentBGM_ = null;
	private string currentBGMLabel_ = null;
	/// <summary>
	/// The source's volume is set to volumeBGM_ times this factor.
	/// </summary>
	private float currentFade_ = 1.0f;		// フェードの割合(0～1)
	private float fadeInTime_ = 0.0f;		// フェードイン時間(秒)
	private bool isPauseBGM_ = false;
	private bool isLoopBGM_ = true;

	// フェードアウト中のBGM.
	private AudioSource fadeOutBGM_ = null;
	/// <summary>
	/// Starts from currentFade_ at hand-over, so a track cut off mid fade-in fades out from its
	/// current loudness.
	/// </summary>
	private float fadeOutFade_ = 0.0f;
	private float fadeOutTime_ = 0.0f;

	// 再生中のSE.
	private List<AudioSource> playingSE_ = new List<AudioSource>();

	#endregion

	#region Load

	/// <summary>
	/// BGMの読み込み先を設定
	/// </summary>
	/// <param name="_clips">ラベルごとのサウンド</param>
	public void LoadSetBGM(Dictionary<string, AudioClipInfo> _clips)
	{
		this.clipsBGM_ = _clips;
	}

	/// <summary>
	/// SEの読み込み先を設定
	/// </summary>
	/// <param name="_clips">ラベルごとのサウンド</param>
	public void LoadSetSE(Dictionary<string, AudioClipInfo> _clips)
	{
		this.clipsSE_ = _clips;
	}

	/// <summary>
	/// 破棄
	/// </summary>
	public void destroy()
	{
		// Playing SEs are forgotten, not stopped. With the dictionaries dropped, playBGM and
		// PlaySE log "Not Loaded" until the Load methods are called again.
		if (this.currentBGM_ != null) {
			this.currentBGM_.Stop();
			this.currentBGM_ = null;
		}
		if (this.fadeOutBGM_ != null) {
			this.fadeOutBGM_.Stop();
			this.fadeOutBGM_ = null;
		}
		this.currentBGMLabel_ = null;
		this.playingSE_.Clear();
		this.clipsBGM_ = null;
		this.clipsSE_ = null;
	}

	#endregion

	#region Update

	/// <summary>
	/// BGMの更新 (フェード)
	/// </summary>
	public void updataBGM()
	{
		float delta = Time.unscaledDeltaTime;

		// フェードイン.
		if (this.currentBGM_ != null && !this.isPauseBGM_) {
			if (this.currentFade_ < 1.0f) {
				// The factor rises linearly per call. With a 2 s fade-in and a 0.5 s delta it
				// rises by 0.25, and a zero fade time jumps straight to full.
				this.currentFade_ = (this.fadeInTime_ > 0.0f) ? Mathf.Clamp01(this.currentFade_ + delta / this.fadeInTime_) : 1.0f;
			}
			// Volume is reapplied on every call, so a setBGMVolume change also takes effect during
			// a fade-in.
			this.currentBGM_.volume = this.volumeBGM_ * this.currentFade_;
		}

		// フェードアウト.
		if (this.fadeOutBGM_ != null) {
			// The factor is not clamped and can drop below 0, which the next check treats as
			// finished. A 1 s fade from 0.6 with 0.25 s steps goes 0.35, then 0.1, then -0.15, and
			// stops.
			this.fadeOutFade_ = (this.fadeOutTime_ > 0.0f) ? this.fadeOutFade_ - delta / this.fadeOutTime_ : 0.0f;
			if (this.fadeOutFade_ <= 0.0f) {
				this.fadeOutBGM_.Stop();
				// Restores the full BGM volume before release, so a reused source does not start
				// at the faded level.
				this.fadeOutBGM_.volume = this.volumeBGM_;
				this.fadeOutBGM_ = null;
			} else {
				this.fadeOutBGM_.volume = this.volumeBGM_ * this.fadeOutFade_;
			}
		}
	}

	/// <summary>
	/// SEの更新 (鳴り終わったものを外す)
	/// </summary>
	public void updataSE()
	{
		// Iterates backwards so that RemoveAt does not shift entries not yet visited. Destroyed
		// sources are dropped too.
		for (int i = this.playingSE_.Count - 1; i >= 0; --i) {
			AudioSource se = this.playingSE_[i];
			if (se == null || !se.isPlaying) {
				this.playingSE_.RemoveAt(i);
			}
		}
	}

	#endregion

	#region BGM

	/// <summary>
	/// BGM再生
	/// </summary>
	/// <param name="_source">空いているAudioSource</param>
	/// <param name="_label">ラベル</param>
	/// <param name="_fadeTime">フェード時間(秒)</param>
	/// <param name="_beginning">同じBGMが鳴っていても最初から鳴らし直すか</param>
	public void playBGM(AudioSource _source, string _label, float _fadeTime, bool _beginning)
	{
		AudioClipInfo info = null;
		// An unknown label or an unset dictionary logs and leaves the current BGM untouched.
		if (this.clipsBGM_ == null || !this.clipsBGM_.TryGetValue(_label, out info) || info == null) {
			TraceLogUtility.Log("[Sound BGM] <" + _label + "> Not Loaded");
			return;
		}

		// 同じBGMならそのまま続ける.
		if (this.currentBGM_ != null && _label.Equals(this.currentBGMLabel_) && !_beginning) {
			if (this.isPauseBGM_) {
				this.currentBGM_.UnPause();
				this.isPauseBGM_ = false;
			}
			return;
		}

		// 今のBGMはフェードアウト.
		FadeOutCurrentBGM(_fadeTime);

		// The new track fades in over the same _fadeTime the previous one fades out, so the two
		// cross-fade on separate sources.
		this.currentBGM_ = _source;
		this.currentBGMLabel_ = _label;
		this.isPauseBGM_ = false;
		this.fadeInTime_ = _fadeTime;
		this.currentFade_ = (_fadeTime > 0.0f) ? 0.0f : 1.0f;

		_source.clip = info.clip;
		// Uses the stored flag, so a setBGMLoop call made with no BGM playing applies to the next
		// one.
		_source.loop = this.isLoopBGM_;
		_source.volume = this.volumeBGM_ * this.currentFade_;
		_source.Play();
	}

	/// <summary>
	/// BGM一時停止
	/// </summary>
	public void pauseBGM()
	{
		if (this.currentBGM_ != null && !this.isPauseBGM_) {
			this.currentBGM_.Pause();
			this.isPauseBGM_ = true;
		}
	}

	/// <summary>
	/// BGM停止
	/// </summary>
	/// <param name="_fadeTime">フェード時間(秒)</param>
	public void stopBGM(float _fadeTime)
	{
		// A paused BGM is stopped immediately instead of fading, because a fade on a paused source
		// would not be heard.
		FadeOutCurrentBGM(this.isPauseBGM_ ? 0.0f : _fadeTime);
		this.isPauseBGM_ = false;
	}

	/// <summary>
	/// BGMのループ設定
	/// </summary>
	/// <param name="_isLoop">ループするか</param>
	public void setBGMLoop(bool _isLoop)
	{
		this.isLoopBGM_ = _isLoop;
		if (this.currentBGM_ != null) {
			this.currentBGM_.loop = _isLoop;
		}
	}

	/// <summary>
	/// 現在のBGMがあるか
	/// </summary>
	public bool isInstanceBGM()
	{
		return this.currentBGM_ != null && this.currentBGM_.clip != null;
	}

	/// <summary>
	/// BGM音量取得
	/// </summary>
	public float getBGMVolume()
	{
		return this.volumeBGM_;
	}

	/// <summary>
	/// BGM音量設定
	/// </summary>
	/// <param name="_volume">音量(0～1)</param>
	public void setBGMVolume(float _volume)
	{
		// The value is clamped, so 1.5 becomes 1 and -0.2 becomes 0. Both sources are rescaled by
		// their own fade factors, so an ongoing fade keeps its ratio.
		this.volumeBGM_ = Mathf.Clamp01(_volume);
		if (this.currentBGM_ != null) {
			this.currentBGM_.volume = this.volumeBGM_ * this.currentFade_;
		}
		if (this.fadeOutBGM_ != null) {
			this.fadeOutBGM_.volume = this.volumeBGM_ * this.fadeOutFade_;
		}
	}

	/// <summary>
	/// 今のBGMをフェードアウトさせる (0秒ならすぐ止める)
	/// </summary>
	private void FadeOutCurrentBGM(float _fadeTime)
	{
		if (this.currentBGM_ == null) {
			return;
		}

		// 前からフェードアウト中のものは止める.
		if (this.fadeOutBGM_ != null) {
			// There is only one fade-out slot, so a third track cuts the oldest one off at once.
			this.fadeOutBGM_.Stop();
			this.fadeOutBGM_ = null;
		}

		if (_fadeTime > 0.0f) {
			this.fadeOutBGM_ = this.currentBGM_;
			this.fadeOutFade_ = this.currentFade_;
			this.fadeOutTime_ = _fadeTime;
		} else {
			this.currentBGM_.Stop();
		}

		// Cleared in both branches. Afterwards isInstanceBGM is false and playBGM treats any label
		// as new.
		this.currentBGM_ = null;
		this.currentBGMLabel_ = null;
	}

	#endregion

	#region SE

	/// <summary>
	/// SE再生
	/// </summary>
	/// <param name="_source">鳴らすAudioSource</param>
	/// <param name="_label">ラベル</param>
	public void PlaySE(AudioSource _source, string _label)
	{
		AudioClipInfo info = null;
		if (this.clipsSE_ == null || !this.clipsSE_.TryGetValue(_label, out info) || info == null) {
			TraceLogUtility.Log("[Sound SE] <" + _label + "> Not Loaded");
			return;
		}

		_source.clip = info.clip;
		// Loop is forced off, because a looping source would keep isPlaying true and updataSE
		// would never drop it.
		_source.loop = false;
		_source.volume = this.volumeSE_;
		_source.Play();

		// The Contains check keeps a source that is reused for another SE from being listed twice.
		if (!this.playingSE_.Contains(_source)) {
			this.playingSE_.Add(_source);
		}
	}

	/// <summary>
	/// SE音量取得
	/// </summary>
	public float getSEVolume()
	{
		return this.volumeSE_;
	}

	/// <summary>
	/// SE音量設定
	/// </summary>
	/// <param name="_volume">音量(0～1)</param>
	public void setSEVolume(float _volume)
	{
		this.volumeSE_ = Mathf.Clamp01(_volume);
		// Only tracked SEs are updated here. A newly played SE picks up volumeSE_ in PlaySE.
		foreach (AudioSource se in this.playingSE_) {
			if (se != null) {
				se.volume = this.volumeSE_;
			}
		}
	}

	#endregion
}
