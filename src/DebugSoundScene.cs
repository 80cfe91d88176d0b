/*
 * Debug sound player. DebugSoundScene gathers the DebugSoundItem children under items_, hides
 * their buttons, and on its first Update starts a coroutine that loads the items one after
 * another. Each item takes its clip from ResourceLoader or else from SoundAsset, and registers a
 * clip read from SoundAsset with SoundManager. It shows its play and stop buttons unless loading
 * failed. Play and stop go through SoundManager by type and name.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class DebugSoundItem: MonoBehaviour
{
	public	string		soundName_;
	public	SoundType	type_;
	private	UIButton	uiPlayButton_;
	private	UIButton	uiStopButton_;
	private	UILabel		nameLabel_;
	private	AudioClip	audio_;

	void OnDestroy()
	{
		uiPlayButton_ = null;
		uiStopButton_ = null;
		nameLabel_ = null;
		audio_ = null;
	}

	void Awake()
	{
		// 再生ボタン
		Transform playT = transform.FindChild( "PlayButton" );
		if(playT != null){
			uiPlayButton_ = playT.GetComponent<UIButton>();
			if((uiPlayButton_ != null))
				EventDelegate.Add(uiPlayButton_.onClick, OnPlayButton);
		}

		// 停止ボタン
		Transform stopT = transform.FindChild( "StopButton" );
		if(stopT != null){
			uiStopButton_ = stopT.GetComponent<UIButton>();
			if((uiStopButton_ != null))
				EventDelegate.Add(uiStopButton_.onClick, OnStopButton);
		}

		// 名前ラベル
		Transform nameT = this.transform.FindChild( "NameLabel" );
		if( nameT != null ){
			nameLabel_ = nameT.GetComponent<UILabel>();
			if((nameLabel_ != null)){
				string text = String.Format("{0} : {1}", type_ == SoundType.BGM ? "BGM" : "SE", soundName_ );
				nameLabel_.text = text;
			}
		}
	}

	void Start()
	{
	}

	void Update()
	{
	}

	/// <summary>
	/// 音データロード
	/// </summary>
	public IEnumerator Load()
	{
		yield return 0;
		// リソースにあるか?
		audio_ = Singleton<ResourceLoader>.instance.GetAudioClip(RCATEGORY.Default, soundName_ );
		// ret and fault are set from the callbacks, and the loop below polls them once per frame
		// until one becomes true.
		bool ret = false;
		bool fault = false;
		if( audio_ == null ){
			// ローカルDBを見る
			SoundAsset.Load(type_, soundName_, ( SoundAsset _data ) => {
				if (_data.isSuccess())
				{
					StartCoroutine(_data.ReadSound(RCATEGORY.Default, soundName_, (AudioClip _clip, string _name) => {
						audio_ = _clip;
						ret = true;
					}));
				}
				else
				{
					fault = true;
				}
			});
			// 待機
			while( !ret && !fault ){
				yield return 0;
			}
			// サウンドコンテナにセットしておく
			if( ret ){
				// Only clips read through SoundAsset are registered here; a clip found by
				// ResourceLoader skips this step.
				Singleton<SoundManager>.instance.SetData( type_, soundName_, audio_ );
			}
		}
		yield return 0;
		// ボタンの表示
		if(fault)
			SetButtonVisible(false);
		else
			SetButtonVisible(true);
	}

	/// <summary>
	/// ボタンの表示
	/// </summary>
	public void SetButtonVisible( bool _visible )
	{
		if( uiPlayButton_ ){
			uiPlayButton_.enabled = _visible;
			uiPlayButton_.gameObject.SetActive( _visible );
		}
		if( uiStopButton_ ){
			uiStopButton_.enabled = _visible;
			uiStopButton_.gameObject.SetActive( _visible );
		}
	}

	/// <summary>
	/// 再生ボタン
	/// </summary>
	public void OnPlayButton()
	{
		Singleton<SoundManager>.instance.Play( type_, soundName_,1.0f );
	}

	/// <summary>
	/// 停止ボタン
	/// </summary>
	public void OnStopButton()
	{
		// Stop acts only on BGM, passing 1.0; for SE the button does nothing.
		if (type_ == SoundType.BGM)
			Singleton<SoundManager>.instance.StopBGM(1.0f);
	}
}

public class DebugSoundScene : MonoBehaviour
{
	public	GameObject		items_;
	/// <summary>
	/// 各シーンのステート.
	/// </summary>
	enum State
	{
		Load = 0,
		View = 1,
	}

	private State				state_;
	private List<DebugSoundItem>list_ = null;
	
	void OnDestroy()
	{
		items_ = null;
		if( list_ != null ){
			list_.Clear();
			list_ = null;
		}
	}

	void Awake()
	{
		// サウンド調整
		Singleton<SoundManager>.instance.SetVolume(SoundType.SE, 1);
		Singleton<SoundManager>.instance.SetVolume(SoundType.BGM, 1);
	}

	void Start()
	{
		list_ = new List<DebugSoundItem>();
		// サウンド情報をロードしておく
		if(items_ != null){
			DebugSoundItem[] children = items_.GetComponentsInChildren<DebugSoundItem> ();
			if(children != null){
				foreach( DebugSoundItem item in children ){
					list_.Add(item);
				}
			}
		}
		foreach( DebugSoundItem item in list_ ){
			if( item == null )
				continue;
			// Hidden until each item's Load decides whether it can play.
			item.SetButtonVisible(false);
		}
		// 状態遷移ロード開始
		this.state_ = State.Load;
	}

	void Update()
	{
		// ステート管理
		switch( state_ )
		{
		// The Load state lasts a single frame: the coroutine starts and the state moves to View,
		// so loading begins only once.
		case State.Load: {
			StartCoroutine( _Loading() );//非同期
			// 次のステートへ
			this.state_ = State.View;
		}break;
		}
	}

	private IEnumerator _Loading() {
		yield return 0;
		if( list_ != null ){
			foreach( DebugSoundItem item in list_ ){
				if( item == null )
					continue;
				// Waiting on each item's coroutine loads the clips one at a time in child order.
				yield return StartCoroutine( item.Load() );
				TraceLogUtility.Log( "true" );
			}
		}
		yield return 0;
	}

	/// <summary>
	/// 戻るボタン
	/// </summary>
	public void OnTapBackButton()
	{
		Application.LoadLevel("DebugScene");
	}
}
