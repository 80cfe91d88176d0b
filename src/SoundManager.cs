/*
 * Runs the game's audio. On Awake it adds an AudioListener and child GameObjects with BGM_MAX BGM
 * AudioSources and SE_MAX SE AudioSources, then hands two label-keyed clip dictionaries to a
 * SoundPlayer. SetData or Load register each clip in two places: a per-category dictionary, so a
 * whole category can be released at once, and a flat dictionary keyed by label alone. UnLoad
 * removes clips from both. Play and PlayBGM pick a free AudioSource and pass it with the label to
 * the SoundPlayer, which also handles volume, looping, pausing and stopping. Each frame, Update
 * advances the SoundPlayer and returns finished SE sources from the in-use map to the idle pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// サウンド管理クラス
/// </summary>
public class SoundManager : Singleton<SoundManager> {
	// サウンド操作クラス.
	private SoundPlayer soundPlayer_ = null;
	
	// BGM.
	public static readonly int BGM_MAX = 2;
	
	// SE.
	public static readonly int SE_MAX = 1;
	
	// AudioSourceのリスト.
	private ArrayList audioBGMList_ = null;

	/// <summary>
	/// Every SE AudioSource created in Awake, idle or in use.
	/// </summary>
	private ArrayList audioSEList_ = null;

	/// <summary>
	/// Maps a label to the SE source now in use for it. Update drops an entry once its source stops
	/// and puts the source back into idleAudioSEList_. GetAudioSource looks here by label only when
	/// no source is idle.
	/// </summary>
	private Dictionary<string, AudioSource> useAudioSEList_ = null;

	/// <summary>
	/// SE sources free for the next sound. GetAudioSource returns the one at index 0.
	/// </summary>
	private ArrayList idleAudioSEList_ = null;

	// 読み込み済みの音楽群.
	private Dictionary<RCATEGORY,Dictionary<string, AudioClipInfo>> categoryBGMList_ = null;
	/// <summary>
	/// Maps category to label to clip info for SE, as categoryBGMList_ does for BGM. UnLoad by
	/// category walks these inner maps to learn which labels to drop from the flat maps.
	/// </summary>
	private Dictionary<RCATEGORY,Dictionary<string, AudioClipInfo>> categorySEList_ = null;
	
	// Use Sound Data
	private Dictionary<string, AudioClipInfo> audioClipsBGM_ = null;
	/// <summary>
	/// Flat label-to-info maps for all loaded BGM and SE across categories. A label registered
	/// under two categories keeps only the last info here. Awake passes these same instances to
	/// soundPlayer_.
	/// </summary>
	private Dictionary<string, AudioClipInfo> audioClipsSE_ = null;
	
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public SoundManager() {
		// Must exist before Awake, which calls its LoadSet methods.
		this.soundPlayer_ = new SoundPlayer();
	}
	
	/// <summary>
	/// 破棄処理.
	/// </summary>
	public override void OnDestroy () {
		base.OnDestroy ();
		
		// The fields stay null until Awake runs and are nulled below, so each is checked before
		// use.
		if (this.audioBGMList_ != null) {
			this.audioBGMList_.Clear();
			this.audioBGMList_ = null;
		}
		
		if(this.audioSEList_ != null) {
			this.audioSEList_.Clear();
			this.audioSEList_ = null;
		}
		
		if(this.useAudioSEList_ != null)
		{
			this.useAudioSEList_.Clear();
			this.useAudioSEList_ = null;
		}
		
		if(this.idleAudioSEList_ != null)
		{
			this.idleAudioSEList_.Clear();
			this.idleAudioSEList_ = null;
		}
		
		if(this.audioClipsBGM_ != null)
		{
			this.audioClipsBGM_.Clear();
			this.audioClipsBGM_ = null;
		}
		
		if(this.audioClipsSE_ != null)
		{
			this.audioClipsSE_.Clear();
			this.audioClipsSE_ = null;
		}
		
		if (this.soundPlayer_ != null) {
			this.soundPlayer_.destroy();
			this.soundPlayer_ = null;
		}

		if (this.categoryBGMList_ != null) {
			// Each inner per-category map is cleared before the outer map is cleared and dropped.
			foreach (RCATEGORY cat in this.categoryBGMList_.Keys) {
				Dictionary<string, AudioClipInfo> list = this.categoryBGMList_[cat];
				list.Clear();
			}
			this.categoryBGMList_.Clear ();
			this.categoryBGMList_ = null;
		}

		if (this.categorySEList_ != null) {
			foreach (RCATEGORY cat in this.categorySEList_.Keys) {
				Dictionary<string, AudioClipInfo> list = this.categorySEList_[cat];
				list.Clear();
			}
			this.categorySEList_.Clear ();
			this.categorySEList_ = null;
		}
	}

	/// <summary>
	/// 開始時callバック.
	/// </summary>
	void Awake() {
		// The scene's AudioListener sits on the manager object itself.
		this.gameObject.AddComponent<AudioListener>();
		
		// BGM用のAudioSourceを作成.
		this.audioBGMList_ = new ArrayList();
		// Creates BGM_MAX (2) children, Sound_BGM_0 and Sound_BGM_1, each with a silent
		// AudioSource. GetAudioSource later picks whichever is not playing.
		for (int i = 0; i < BGM_MAX; i++) {
			GameObject audioBGMObj = new GameObject();
			audioBGMObj.transform.parent = this.transform;
			audioBGMObj.name = string.Format("Sound_BGM_{0}", i);
			AudioSource audioBGM = audioBGMObj.AddComponent<AudioSource>();
			audioBGM.playOnAwake = false;
			this.audioBGMList_.Add(audioBGM);
		}
		
		// SE用のAudioSourceを作成.
		this.audioSEList_ = new ArrayList();
		this.idleAudioSEList_ = new ArrayList();
		// Each SE source starts in both the full list and the idle pool.
		for (int i = 0; i < SE_MAX; i++) {
			GameObject audioSEObj = new GameObject();
			audioSEObj.transform.parent = this.transform;
			audioSEObj.name = string.Format("Sound_SE_{0}", i);
			AudioSource audioSE = audioSEObj.AddComponent<AudioSource>();
			audioSE.playOnAwake = false;
			this.audioSEList_.Add(audioSE);
			this.idleAudioSEList_.Add(audioSE);
		}
		
		this.useAudioSEList_ = new Dictionary<string, AudioSource>();
		
		this.categoryBGMList_ = new Dictionary<RCATEGORY,Dictionary<string, AudioClipInfo>>();
		this.categorySEList_ = new Dictionary<RCATEGORY,Dictionary<string, AudioClipInfo>>();
		this.audioClipsBGM_ = new Dictionary<string, AudioClipInfo>();
		this.audioClipsSE_ = new Dictionary<string, AudioClipInfo>();
		
		// サウンドリソース読込.
		this.soundPlayer_.LoadSetBGM		( audioClipsBGM_ );
		// Must follow the dictionary creation above, or these calls would receive null.
		this.soundPlayer_.LoadSetSE			( audioClipsSE_ );
	}

	void Start() {
	}
	
	/// <summary>
	/// アップデート時call.
	/// </summary>
	void Update() {
		
		// サウンド更新.
		if (this.soundPlayer_ != null) {
			// The SoundPlayer advances first, then finished SE sources are reclaimed below.
			this.soundPlayer_.updataBGM();
			
			// SEの更新.
			this.soundPlayer_.updataSE();
		}
		
		// Finished labels are collected and removed only after the loop, because removing from a
		// Dictionary while enumerating its keys throws InvalidOperationException. The list is
		// created only when a finished source is found.
		ArrayList AuID = null;
		foreach (string label in this.useAudioSEList_.Keys)
		{
			AudioSource audioSEIn = this.useAudioSEList_[label];
			// Null entries are skipped and remain in the map. Playing sources are left in use.
			if (audioSEIn == null)
			{
				continue;
			}
			else if(audioSEIn.isPlaying )
			{
			}
			else
			{
				this.idleAudioSEList_.Add(audioSEIn);
				if(AuID == null)
				{
					AuID = new ArrayList();
				}
				AuID.Add(label);
			}
		}
		
		if(AuID != null)
		{
			foreach(string id in AuID)
			{
				this.useAudioSEList_.Remove(id);
			}
		}
	}

	/// <summary>
	/// Returns the clip map for one category of BGM or SE. On first request it creates and
	/// registers an empty map, so it never returns null. For example, IsLoad on an unused category
	/// leaves an empty entry behind.
	/// </summary>
	Dictionary<string, AudioClipInfo> GetAudioClipList( SoundType _type, RCATEGORY _category ) {

		Dictionary<string, AudioClipInfo>	clips = null;
		
		// サウンドタイプ別に読み込み.
		if( _type == SoundType.BGM ) {

			if( this.categoryBGMList_.ContainsKey ( _category ) ) {
				clips = categoryBGMList_[_category];
			}
			else {
				clips = new Dictionary<string, AudioClipInfo>();
				this.categoryBGMList_.Add( _category, clips );
			}
		}
		else {
			
			if( this.categorySEList_.ContainsKey( _category ) ) {
				clips = categorySEList_[_category];
			}
			else {
				clips = new Dictionary<string, AudioClipInfo>();
				this.categorySEList_.Add( _category, clips );
			}
		}

		return clips;
	}

	/// <summary>
	/// AudioSource取得.
	/// </summary>
	/// <returns>AudioSource.</returns>
	/// <param name="_type">サウンドタイプ</param>
	/// <param name="_label">ラベル</param>
	private AudioSource GetAudioSource(SoundType _type, string _label)
	{
		AudioSource audioSource = null;
		
		// サウンドタイプ判定.
		if (_type == SoundType.BGM) {
			
			// For BGM, _label is ignored and the first non-null source that is not playing is
			// returned. With both sources playing the result is null.
			if( this.audioBGMList_ != null )
			{
				foreach (AudioSource audio in this.audioBGMList_) {
					if (audio == null) {
						continue;
					}
					else if( !audio.isPlaying ) {
						audioSource = audio;
						break;
					}
				}
			}
		} else {

			// For SE, the idle source at index 0 is preferred whatever the label.
			AudioSource audioSEIn = null;
			if(0 < this.idleAudioSEList_.Count)
			{
				audioSEIn = (AudioSource) this.idleAudioSEList_[0];
			}
			
			// AudioSource返却.
			if (audioSEIn == null) {
				// Only when no source is idle is the in-use source registered under this same
				// label returned. Any other label gets null.
				foreach(string label in this.useAudioSEList_.Keys)
				{
					AudioSource audioEx = this.useAudioSEList_[label];
					if (audioEx == null) {
						continue;
					}
					else if(label.Equals(_label))
					{
						audioSEIn=audioEx;
					}
				}
			}
			
			audioSource=audioSEIn;
		}
		
		return audioSource;
	}

	/// <summary>
	/// AudioClipデータ設定
	/// </summary>
	/// <param name="_type">サウンドタイプ</param>
	/// <param name="_label">ラベル</param>
	/// <param name="_audioClip">AudioClipデータ</param>
	public void SetData( SoundType _type, string _label, AudioClip _audioClip ) {
		// Without a category, the clip goes under ResourceLoader.CommonCategory.
		this.SetData( _type, ResourceLoader.CommonCategory, _label, _audioClip );
	}
	public void SetData( SoundType _type, RCATEGORY _categoryName, string _label, AudioClip _audioClip) {
		
		Dictionary<string, AudioClipInfo> audioClips = this.GetAudioClipList( _type, _categoryName );
		
		if (_type == SoundType.BGM) {
			
			AudioClipInfo audioificBGM = null;
			
			// If the label already exists in this category, the stored info is kept and _audioClip
			// is ignored. Either way the info is then written to the flat map, replacing info
			// under that label from any other category. For example, SetData(SE, catA, "x", c1)
			// then SetData(SE, catB, "x", c2) leaves audioClipsSE_["x"] holding c2's info.
			if( audioClips.ContainsKey( _label ) ) {
				audioificBGM = audioClips[_label];
			}
			else {

				// Both constructor arguments get _label here, where Load passes _path first.
				audioificBGM = new AudioClipInfo(_label, _label);

				// サウンドのロード.
				audioificBGM.clip = _audioClip;
				
				// AudioClipリストに格納.
				audioClips.Add(_label, audioificBGM);
			}

			// 読み込み済みのBGMリストに格納.
			if( !this.audioClipsBGM_.ContainsKey(_label) ) {
				this.audioClipsBGM_.Add(_label, audioificBGM);
			}
			else{
				this.audioClipsBGM_[_label] = audioificBGM;
			}
		}
		else {

			AudioClipInfo audioificSE = null;
			
			if( audioClips.ContainsKey( _label ) ) {
				audioificSE = audioClips[_label];
			}
			else {
				audioificSE = new AudioClipInfo(_label, _label);

				// サウンドのロード.
				audioificSE.clip = _audioClip;
				
				// AudioClipリストに格納.
				audioClips.Add(_label, audioificSE);
			}

			// 読み込み済みのSEリストに格納.
			if( !this.audioClipsSE_.ContainsKey(_label) ) {
				this.audioClipsSE_.Add(_label, audioificSE);
			}
			else {
				this.audioClipsSE_[_label] = audioificSE;
			}
		}
	}
	
	/// <summary>
	/// 読み込み
	/// </summary>
	/// <param name="_type">サウンドタイプ</param>
	/// <param name="_path">パス</param>
	/// <param name="_label">ラベル</param>
	public void Load(SoundType _type, string _path, string _label) {
		this.Load( _type, ResourceLoader.CommonCategory, _path, _label );
	}
	public void Load( SoundType _type, RCATEGORY _categoryName, string _path, string _label ) {
		// Same flow as SetData, except a new entry loads its clip through ResourceLoader for this
		// category by the info's resourceName. A label already in the category is not reloaded,
		// but its info is still written to the flat map.
		Dictionary<string, AudioClipInfo> audioClips = this.GetAudioClipList( _type, _categoryName );
                
		if (_type == SoundType.BGM) {
			
			AudioClipInfo audioificBGM = null;
			
			if( audioClips.ContainsKey( _label ) ) {
				audioificBGM = audioClips[_label];
			}
			else {
				audioificBGM = new AudioClipInfo(_path, _label);
				
				// サウンドのロード.
				audioificBGM.clip = ResourceLoader.instance.LoadAudioClip( _categoryName, audioificBGM.resourceName );
				
				// AudioClipリストに格納.
				audioClips.Add(_label, audioificBGM);
			}
			
			// 読み込み済みのBGMリストに格納.
			if( !this.audioClipsBGM_.ContainsKey(_label) ) {
				this.audioClipsBGM_.Add(_label, audioificBGM);
			}
			else{
				this.audioClipsBGM_[_label] = audioificBGM;
			}
		}
		else {
			
			AudioClipInfo audioificSE = null;
			
			if( audioClips.ContainsKey( _label ) ) {
				audioificSE = audioClips[_label];
			}
			else {
				audioificSE = new AudioClipInfo(_path, _label);
				// サウンドのロード.
				audioificSE.clip = ResourceLoader.instance.LoadAudioClip( _categoryName, audioificSE.resourceName );

				// AudioClipリストに格納.
				audioClips.Add(_label, audioificSE);
			}
			
			// 読み込み済みのSEリストに格納.
			if( !this.audioClipsSE_.ContainsKey(_label) ) {
				this.audioClipsSE_.Add(_label, audioificSE);
			}
			else {
				this.audioClipsSE_[_label] = audioificSE;
			}
		}
	}
	
	/// <summary>
	/// 解放
	/// </summary>
	/// <param name="_type">サウンドタイプ</param>
	/// <param name="_path">パス</param>
	/// <param name="_label">ラベル</param>
	public void UnLoad(SoundType _type, RCATEGORY _categoryName, string _path, string _label) {
		
		// Removes the label from the flat map and from this category's map. The flat removal
		// happens even if the label was last registered from another category, since that map is
		// keyed by label only. Types other than BGM or SE touch only the category map.
		Dictionary<string, AudioClipInfo> audioClips = this.GetAudioClipList( _type, _categoryName );
		if(audioClips != null)
		{
			if (_type == SoundType.BGM) {

				if( this.audioClipsBGM_ != null )
				{
					// AudioClipリストから格納データを削除.
					this.audioClipsBGM_.Remove(_label);
				}
			}
			else if(_type == SoundType.SE) {
				
				if( this.audioClipsSE_ != null )
				{
					// AudioClipリストから格納データを削除.
					this.audioClipsSE_.Remove(_label);
				}
			}
			
			audioClips.Remove(_label);
		}
	}
	
	/// <summary>
	/// 解放
	/// </summary>
	/// <param name="_type">サウンドタイプ</param>
	public void UnLoad(SoundType _type, RCATEGORY _categoryName) {
		
		// Each label of the category is first removed from the flat map, then the category map is
		// emptied but kept registered.
		Dictionary<string, AudioClipInfo> audioClips = this.GetAudioClipList( _type, _categoryName );
		if(audioClips != null)
		{
			if (_type == SoundType.BGM) {
				
				if( this.audioClipsBGM_ != null )
				{
					foreach( string label in audioClips.Keys )
					{
						// AudioClipリストから格納データを削除.
						this.audioClipsBGM_.Remove(label);
					}
				}
			}
			else if(_type == SoundType.SE) {
				
				if( this.audioClipsSE_ != null )
				{
					// For SE, a label equal to any SoundResource.CommonSE name stays in
					// audioClipsSE_ and remains playable by label, while the category map below is
					// still cleared. For example, a category holding "a" and a common "b" ends
					// with only "b" left in the flat map.
					foreach( string label in audioClips.Keys )
					{
						bool del=true;
						foreach (SoundResource.SE_COMMON_TYPE type in System.Enum.GetValues(typeof(SoundResource.SE_COMMON_TYPE)))
						{
							string name=SoundResource.CommonSE(type);
							if(label.Equals(name))
							{
								del=false;
							}
						}
						if (del)
						{
							// AudioClipリストから格納データを削除.
							this.audioClipsSE_.Remove(label);
						}
					}
				}
			}

			audioClips.Clear();
		}
	}

	/// <summary>
	/// 既にロードされているかどうか
	/// </summary>
	/// <returns><c>true</c>, if load was ised, <c>false</c> otherwise.</returns>
	/// <param name="_type">Type.</param>
	/// <param name="_label">Label.</param>
	public bool IsLoad(SoundType _type, RCATEGORY _categoryName, string _label) {

		// Only the flat map is checked, so a label loaded under any category counts. The category
		// matters only in that GetAudioClipList creates it. Other SoundType values give false.
		Dictionary<string, AudioClipInfo> audioClips = this.GetAudioClipList( _type, _categoryName );
		if(audioClips != null)
		{
			if (_type == SoundType.BGM) {
				
				if( this.audioClipsBGM_ != null )
				{
					return this.audioClipsBGM_.ContainsKey(_label);
				}
			}
			else if(_type == SoundType.SE) {
				
				if( this.audioClipsSE_ != null )
				{
					return this.audioClipsSE_.ContainsKey(_label);
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// 再生中かどうか
	/// </summary>
	/// <returns><c>true</c>, if playing was ised, <c>false</c> otherwise.</returns>
	/// <param name="_type">Type.</param>
	/// <param name="_label">Label.</param>
	public bool isPlaying( SoundType _type, string _label ) {

		// BGMは空いているAudioSourceを返すので、鳴っているものを探す.
		if (_type == SoundType.BGM) {
			// _label plays no part in the BGM answer.
			return this.isPlayingBGM();
		}

		// For SE this is the idle source at index 0 when one exists, which may have nothing to do
		// with _label. Only when none is idle is the source in use for _label checked.
		AudioSource audioSource = this.GetAudioSource(_type, _label);
		
		if (audioSource != null) {
			return audioSource.isPlaying;
		}
		
		return false;
	}
	
	/// <summary>
	/// True when any non-null BGM source is playing. False when none is, or before Awake has
	/// created the list.
	/// </summary>
	public bool isPlayingBGM() {
		
		if( this.audioBGMList_ != null )
		{
			foreach( AudioSource audio in audioBGMList_ )
			{
				if (audio == null) {
					continue;
				}
				
				if (audio.isPlaying) {
					return true;
				}
			}
		}

		return false;
	}
	
	/// <summary>
	/// 再生.
	/// </summary>
	/// <param name="_type">サウンドタイプ</param>
	/// <param name="_label">ラベル</param>
	public void Play(SoundType _type, string _label, float _fadeTime = 1.0f) {
		
		// Null means no usable source: for BGM both sources are playing, and for SE none is idle
		// and none is in use under this label. The request is then logged and dropped.
		AudioSource audioSource = this.GetAudioSource(_type, _label);
		
		if (audioSource == null) {
			TraceLogUtility.Log("[Sound Play: " + _type + "] <" + _label + "> No Play" );
			return;
		}
		
		// サウンドタイプ判定.
		if (_type == SoundType.BGM) {
			
			// BGM再生.
			if (this.soundPlayer_ != null) {
				this.soundPlayer_.playBGM(audioSource, _label, _fadeTime, false);
			}
			// Looping is switched on after every BGM start, so a loop setting made before this
			// call does not carry over.
			this.SetBGMLoop(true);
			
		} else {
			
			// SE再生.
			if (this.soundPlayer_ != null) {
				this.soundPlayer_.PlaySE(audioSource, _label);
			}
		}
	}
	/// <summary>
	/// BGM切り替え.
	/// </summary>
	/// <param name="_label">ラベル</param>
	public void PlayBGM(string _label, bool _beginning = false) {
		
		// Same as the BGM branch of Play, but silent on failure, with the fade fixed at 1.0 and
		// _beginning passed through.
		AudioSource bgm = this.GetAudioSource(SoundType.BGM, _label);
		if (bgm == null) {
			return;
		}
		
		// BGM再生.
		if (this.soundPlayer_ != null) {
			this.soundPlayer_.playBGM(bgm, _label, 1.0f, _beginning);
		}
		this.SetBGMLoop(true);
	}
	/// <summary>
	/// Volumeを取得
	/// </summary>
	/// <returns>The volume.</returns>
	/// <param name="_type">サウンドタイプ</param>
	public float GetVolume( SoundType _type ) {
		
		float ret = 1.0f;
		
		// Any type other than BGM reads the SE volume.
		if (_type == SoundType.BGM) {
			ret = this.soundPlayer_.getBGMVolume();
		} else {
			ret = this.soundPlayer_.getSEVolume();
		}
		
		return ret;
	}
	/// <summary>
	/// Volumeを設定
	/// </summary>
	/// <param name="_type">サウンドタイプ</param>
	/// <param name="_volume">Volume</param>
	public void SetVolume( SoundType _type, float _volume ) {
		
		// Any type other than BGM sets the SE volume.
		if (_type == SoundType.BGM) {
			this.soundPlayer_.setBGMVolume(_volume);
		} else {
			this.soundPlayer_.setSEVolume(_volume);
		}
	}
	/// <summary>
	/// BGM一時停止.
	/// </summary>
	public void PauseBGM() {
		
		if (this.soundPlayer_ != null) {
			this.soundPlayer_.pauseBGM();
		}
	}
	/// <summary>
	/// BGM停止.
	/// </summary>
	/// <param name="_fadeTime">フェード時間</param>
	public void StopBGM(float _fadeTime) {
		
		if (this.soundPlayer_ != null) {
			this.soundPlayer_.stopBGM(_fadeTime);
		}
	}
	/// <summary>
	/// BGMのループを設定する.
	/// </summary>
	/// <param name="_isLoop">ループ設定</param>
	public void SetBGMLoop(bool _isLoop) {
		
		if (this.soundPlayer_ != null) {
			this.soundPlayer_.setBGMLoop(_isLoop);
		}
	}

	/// <summary>
	/// 現在のBGMがインスタンス化されているか.
	/// </summary>
	/// <returns>If the current BGM is instanced <c>true</c>; otherwise, <c>false</c>.</returns>
	public bool IsInstanceBGM() {

		// False once OnDestroy has cleared soundPlayer_. Otherwise the SoundPlayer decides.
		if( this.soundPlayer_ != null ) {
			return this.soundPlayer_.isInstanceBGM();
		}
		
		return false;
	}
}
