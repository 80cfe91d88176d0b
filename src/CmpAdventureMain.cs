/*
 * Plays a scripted story sequence from AdventureData pages loaded from a named file or from JSON.
 * SetData stores the scene, links the child components to this object, and starts a coroutine that
 * preloads character sprites, background sprites, SE and BGM. Once loading sets init_, Update runs
 * each page through the SCENEEXE stages in order and calls HandOverData to drive the text window,
 * background, two characters and name window for each stage. Completions reported through NextExe
 * add to updatingCount_, and Update moves to the next stage once that count reaches the stage's
 * threshold. A tap, a two-second title timer or the skip button leaves the WaitTap stage, and
 * running past the last page plays the scene BGM, calls endDelegate_ and destroys this object.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class CmpAdventureMain : MonoBehaviour {
	public delegate void EndDelegate();
	public EndDelegate endDelegate_;
    public TapDelegate tapDelegate_;
	/// <summary>
	/// Receives the current page index; its return value decides whether the tap advances the page,
	/// so false keeps the page waiting.
	/// </summary>
	public delegate bool TapDelegate(int _index);

	/// <summary>
	/// Per-page stages, run in declaration order; after BG_End, Update wraps to BGM_Start on the
	/// next page.
	/// </summary>
	private enum SCENEEXE {
		NONE = -1,
		BGM_Start = 0,
		SE_Start,
		BG_Draw,
		Char_Draw,
		Text_Draw,
		Char_End,
		WaitTap,
		BG_End,
	}
	
	
	private readonly string
		charPath_="Image/Sprite/AdventureParts/Character/";

	private string playerName_= null;
	private bool init_=false;

	//<名前,所持者>
	private Dictionary<string, AdventureCharaSprite> unitSprites_;
	//<名前,所持者>
	private Dictionary<string, Sprite> bgSprites_;

	public CmpBaseScene cmpBaseScene_=null;
	public CmpAdventureMainWindowText cmpWindow_=null;
	public CmpAdventureBackGround cmpBG_=null;
	public CmpAdventureChar cmpCharA_=null;
	public CmpAdventureChar cmpCharB_=null;
	public CmpAdventureNameWindow cmpNameWindow_=null;
	public CmpAdventureSkipButton cmpSkip_=null;

    public UIButton screenPanel_ = null;
	
	/// <summary>
	/// Defaults used only if the file-based SetData overload is not given other names.
	/// </summary>
	private string loadFileName_="DataBase/Adventure";
	private string loadStoryName_="2";
	
	private AdventureData[] allData_=null;
	/// <summary>
	/// Gates both Update and TapScreen, so SetStartFlag(false) pauses the sequence without losing
	/// position.
	/// </summary>
	private bool startFlag_=true;
	private bool invisible=true;
	
	private TimeKeeper titleTime=null;
	private int nowPage_=0;
	private SCENEEXE nowExe_=SCENEEXE.NONE;
	/// <summary>
	/// Number of completions counted for the current stage; Update resets it to zero on every stage
	/// change.
	/// </summary>
	private int updatingCount_=0;
	/// <summary>
	/// When true, the next Update leaves the current stage; HandOverData clears it again.
	/// </summary>
	private bool updating_=false;
	

	public void Awake() {
		CmpTouchManager.SetTouchable(false);
	}
	
	public void OnDestroy() {
		if(unitSprites_!=null){
			unitSprites_.Clear();
			unitSprites_=null;
		}
		if(bgSprites_!=null){
			bgSprites_.Clear();
			bgSprites_=null;
		}
	}
	
	/// <summary>
	/// Sets updating_ so the first Update after init_ advances from NONE to BGM_Start on page 0.
	/// </summary>
	public void Start() {
		titleTime=new TimeKeeper();
		nowPage_=0;
		nowExe_=SCENEEXE.NONE;
		updatingCount_=0;
		updating_=true;
	}
	
	public void SetData(string _fileName,string _storyName,CmpBaseScene _cmpBaseScene) {
		loadFileName_=_fileName;
		loadStoryName_=_storyName;
		LoadJsonData();
		SetData(_cmpBaseScene);
	}
	
	public void SetData(JsonData _json,CmpBaseScene _cmpBaseScene) {
		LoadJsonData(_json);
		SetData(_cmpBaseScene);
	}
	/// <summary>
	/// Needs every cmp field and screenPanel_ assigned, because SetAllPath calls into each of them
	/// before loading begins.
	/// </summary>
	private void SetData(CmpBaseScene _cmpBaseScene) {
		cmpBaseScene_=_cmpBaseScene;
		SetAllPath();

		StartCoroutine(_ConnectionLoad());
	}
	
	/// <summary>
	/// The two sprite loaders run one after the other, while the SE and BGM loaders run alongside
	/// each other; the wait ends once all four callbacks have raised the count to 4.
	/// </summary>
	private IEnumerator _ConnectionLoad() {
		if(cmpBaseScene_!=null)
		{
			cmpBaseScene_.ShowLoadingDialog();
		}

		yield return 0;
		int isConnectFin=0;
		yield return StartCoroutine(_LoadSpriteData(delegate() {
			TraceLogUtility.Log("SPRITE LOAD CHAR END");
			isConnectFin++;
		}));
		yield return StartCoroutine(_LoadBGSpriteData(delegate() {
			TraceLogUtility.Log("SPRITE LOAD BG END");
			isConnectFin++;
		}));
		StartCoroutine(_LoadSound(SoundType.SE,delegate() {
			TraceLogUtility.Log("SE LOAD END");
			isConnectFin++;
		}));
		StartCoroutine(_LoadSound(SoundType.BGM,delegate() {
			TraceLogUtility.Log("BGM LOAD END");
			isConnectFin++;
		}));
		while(isConnectFin<4) {
			yield return 0;
		}
		TraceLogUtility.Log("ALL LOAD END");
		// Update does nothing until this flag is set, so no stage starts before every asset is
		// loaded.
		init_=true;
		if(cmpBaseScene_!=null)
		{
			cmpBaseScene_.DismissLoadingDialgog(null);
		}
	}

	/// <summary>
	/// For each distinct character name, it polls until the asset load callback fires, then waits
	/// for ReadAll before moving on. A failed load leaves that name out of unitSprites_, and
	/// lookups for it return null.
	/// </summary>
	private IEnumerator _LoadSpriteData(EndDelegate _load) {
		bool isConnectFin=false;
		if(unitSprites_==null){
			unitSprites_=new Dictionary<string, AdventureCharaSprite>();
		}
		string[] unitImg=GetStoryCharImgName();
		if(unitImg!=null){

			for(int i=0;i<unitImg.Length;i++)
			{
				//ダウンロード
				AdventureCaraAsset _asset=null;

				bool isFin=false;
			
				AdventureCaraAsset.Load(unitImg[i],delegate( AdventureCaraAsset _assets) {
				
					if(_assets.isSuccess())
					{
						TraceLogUtility.Log("Adventure Char Asset_");
						_asset=_assets;
					}

					isFin=true;
				});
			
				while(!isFin) {
					yield return 0;
				}

				if(_asset!=null){
					TraceLogUtility.Log("Adventure asset read all Start");
					yield return StartCoroutine(_asset.ReadAll(delegate(AdventureCharaSprite _charaData) {
						if(_charaData!=null)
						{
							TraceLogUtility.Log("Adventure CharaData OK!");
							// The callback indexes with i, which still matches because the loop is
							// suspended until ReadAll finishes.
							unitSprites_[unitImg[i]]=_charaData;
						}
						else
						{
							TraceLogUtility.Log("Adventure CharaData NULL!");
						}
					}));
					TraceLogUtility.Log("Adventure asset read end");
				}
			}
	
			isConnectFin=true;
		} else {
			isConnectFin=true;
		}
		while(!isConnectFin){
			yield return 0;
		}
		
		_load();
	}
		
	/// <summary>
	/// Works like _LoadSpriteData but for backgrounds: one asset at a time, and names that fail to
	/// load are left out of bgSprites_.
	/// </summary>
	private IEnumerator _LoadBGSpriteData(EndDelegate _load) {
		bool isConnectFin=false;
		if(bgSprites_==null) {
			bgSprites_=new Dictionary<string, Sprite>();
		}
		string[] bgImg=GetStoryBGName();
		if(bgImg!=null) {
			for(int i=0;i<bgImg.Length;i++) {
				//ダウンロード
				AdventureBgAsset _asset=null;
				bool isFin=false;
				
				AdventureBgAsset.Load(bgImg[i],delegate( AdventureBgAsset _assets) {
					
					if(_assets.isSuccess())
					{
						TraceLogUtility.Log("Adventure BG Asset_");
						_asset=_assets;
					}
					
					isFin=true;
				});
				
				while(!isFin) {
					yield return 0;
				}

				if(_asset!=null){
					yield return StartCoroutine(_asset.ReadBG(delegate(Sprite _bgSprite) {
						if(_bgSprite!=null)
						{
							bgSprites_[bgImg[i]]=_bgSprite;
						}
						else
						{
							TraceLogUtility.Log("Adventure BG Sprite NULL!");
						}
					}));
					TraceLogUtility.Log("Adventure asset read end");
				}
			}
			
			isConnectFin=true;
		} else {
			isConnectFin=true;
		}
		while(!isConnectFin){
			yield return 0;
		}
		
		_load();
	}
	/// <summary>
	/// Runs in two phases: first it loads a SoundAsset for each distinct name, then it reads a clip
	/// from each asset and registers it with SoundManager. Each phase polls a name-to-done map
	/// every frame until no entry is false. With no names, both phases end at once.
	/// </summary>
	private IEnumerator _LoadSound(SoundType _soundType,EndDelegate _load) {
		yield return 0;

		string[] soundNames=_soundType==SoundType.BGM?GetStoryBgmName():GetStorySEName();

		//---------
		Dictionary<string,bool> retList=new Dictionary<string,bool>();

		Dictionary<string,SoundAsset> assetList=new Dictionary<string, SoundAsset>();
		TraceLogUtility.Log("1");
		foreach(string soundName in soundNames)
		{
			retList[soundName]=false;
			assetList[soundName]=null;

			SoundAsset.Load(_soundType,soundName,delegate(SoundAsset _data){
				string _sname=_data.name_;
				// Entries are keyed by the asset's own name_, so it must equal the requested name,
				// or the requested entry stays false and the first wait does not end.
				assetList[_sname]=_data;

				retList[_sname]=true;
				TraceLogUtility.Log("//////// ok : "+_sname);
			});

			yield return 0;
		}

		bool _check=false;

		TraceLogUtility.Log("2");
		while(!_check){
			yield return 0;
			_check=true;

			foreach(KeyValuePair<string,bool> pair in retList)
			{
				if(!pair.Value)
				{
					_check=false;
						TraceLogUtility.Log("wait : "+ pair.Key);
					break;
				}
			}
		}

		TraceLogUtility.Log("3");
		retList.Clear();
		foreach(KeyValuePair<string,bool> pair in retList)
		{
			retList[pair.Key]=false;
		}

		TraceLogUtility.Log("4");
		_check=false;
		foreach(KeyValuePair<string,SoundAsset> pair in assetList)
		{
			string seName = pair.Key;
			SoundAsset asset = pair.Value;
			TraceLogUtility.Log("--- seName="+seName);
			// Entries are added here for the read phase, one per loaded asset.
			retList[seName]=false;

			StartCoroutine(asset.ReadSound(RCATEGORY.Adventure,seName,delegate(AudioClip _clip,string _name){
						
				if(_clip != null)
				{
					Singleton<SoundManager>.instance.SetData(_soundType, RCATEGORY.Adventure,_name,_clip);
				}
				// A null clip still marks the entry done, so a missing clip does not block the
				// wait.
				retList[_name]=true;
			}));

			yield return 0;
		}

		TraceLogUtility.Log("5");
		while(!_check){
			yield return 0;
			_check=true;
			
			foreach(KeyValuePair<string,bool> pair in retList)
			{
				if(!pair.Value)
				{
					_check=false;
					break;
				}
			}
		}

		TraceLogUtility.Log("6");
		_load();
	}
	
	public void Update() {
		if(startFlag_&&init_) {
			//データの更新
			if(!updating_) {
				// Completion thresholds: sound and background stages need exactly 1, character
				// stages exactly 2, and Text_Draw at least 4. For a storytitle page, WaitTap ends
				// two seconds after titleTime was set; other pages leave WaitTap through
				// TapScreen, NextStart or SkipButton.
				switch(nowExe_) {
				case SCENEEXE.BGM_Start:
				case SCENEEXE.SE_Start:
				case SCENEEXE.BG_Draw:
				case SCENEEXE.BG_End:
					if(updatingCount_==1) {
						updating_=true;
					}
					break;
				case SCENEEXE.Char_Draw:
				case SCENEEXE.Char_End:
					if(updatingCount_==2) {
						updating_=true;
					}
					break;
				case SCENEEXE.Text_Draw:
					if(updatingCount_>=4) {
						TraceLogUtility.Log("Update TextDraw count 4");
						updating_=true;
					}
					break;
				case SCENEEXE.WaitTap:
					if(allData_[nowPage_].sceneType_==AdventureData.SCENETYPE.storytitle) {
						if(titleTime.CheckPassageSeconds(2)) {
							updating_=true;
						}
					}
					break;
				}
			}
			//順番の更新
			if(updating_) {
				if(nowExe_==SCENEEXE.WaitTap)
				{
					TraceLogUtility.Log("Update updating=true");
				}
				updatingCount_=0;
				// Example: at BG_End on page 3, the increment passes BG_End, so nowPage_ becomes
				// 4, the stage returns to BGM_Start, and SetOrderData ends the story if page 4
				// does not exist.
				nowExe_++;
				if(nowExe_>SCENEEXE.BG_End) {
					nowPage_++;
					nowExe_=SCENEEXE.BGM_Start;
				}
				SetOrderData();
				// Happens only on the first stage change, moving the object to its parent's origin
				// once.
				if(this.invisible){
					this.transform.localPosition = new Vector3(0, 0, 0);
					this.invisible = false;
				}
			}
		}
	}
	
	private void SetOrderData()
	{
		if(allData_.Length>nowPage_) {
			HandOverData(allData_[nowPage_]);
		} else {
			AdvEnd();
		}
	}
	
	/// <summary>
	/// Restores the scene BGM only when the story had BGM of its own, then notifies the owner
	/// before the object destroys itself.
	/// </summary>
	private void AdvEnd()
	{
		if(GetStoryBgmName().Length>0) {
			if(cmpBaseScene_!=null) {
				cmpBaseScene_.PlaySceneBGM(1f);
			}
		}
		if(endDelegate_!=null)
		{
			endDelegate_();
		}
		Destroy(gameObject);		
	}
	
	/// <summary>
	/// The first switch does the work shared by every scene type for the stage. The second switch
	/// does the per-type work, in which the type may add to updatingCount_ itself to cover the
	/// completions it never triggers.
	/// </summary>
	private void HandOverData(AdventureData _data)
	{
		updating_=false;
		switch(nowExe_) {
		case SCENEEXE.BGM_Start:
			//bgm
			if(_data.bgmName_!=null&&_data.bgmName_.Length>0) {
				TraceLogUtility.Log("play BGM:"+_data.bgmName_);
				Singleton<SoundManager>.instance.Play(SoundType.BGM,_data.bgmName_,1f);
			}
			NextExe();
			break;
		case SCENEEXE.SE_Start:
			//se
			if(_data.seName_!=null&&_data.seName_.Length>0) {
				TraceLogUtility.Log("play SE:"+_data.seName_);
				Singleton<SoundManager>.instance.Play(SoundType.SE,_data.seName_,1f);
			}
			NextExe();
			break;
		case SCENEEXE.BG_Draw:
			//背景
			if(nowPage_>=1 &&  _data.bgStartExePat_>0) {
				cmpWindow_.CleanScreen(false);
				cmpNameWindow_.CleanScreen();
				cmpCharA_.CleanScreen();
				cmpCharB_.CleanScreen();
			}
			break;
		case SCENEEXE.BG_End:
			//背景
			if(_data.bgEndExePat_>0) {
				cmpWindow_.CleanScreen(true);
				cmpNameWindow_.CleanScreen();
			}
			break;
		}
		switch(_data.sceneType_)
		{
		case AdventureData.SCENETYPE.nomal:
			switch(nowExe_) {
			case SCENEEXE.BG_Draw:
				//背景
				cmpBG_.SetBackGround(_data.bgName_,_data.bgStartExePat_,2f);
				break;
			case SCENEEXE.Char_Draw:
				//キャラ
				cmpCharA_.SetCharacter(_data.charL_.name_,_data.charL_.startExePat_,_data.charL_.face_,0.5f);
				cmpCharB_.SetCharacter(_data.charR_.name_,_data.charR_.startExePat_,_data.charR_.face_,0.5f);
				break;
			case SCENEEXE.Text_Draw:
				//windowテキスト
				cmpCharA_.SetCharacter(_data.charL_.name_,_data.charL_.productionPat_,_data.charL_.face_,0.5f);
				cmpCharB_.SetCharacter(_data.charR_.name_,_data.charR_.productionPat_,_data.charR_.face_,0.5f);

				if(_data.speakerNumber_==0)
				{
					// Writes back into the page data, so a speaker of 0 is treated as speaker 4
					// from here on.
					_data.speakerNumber_=4;
				}
				// The window pattern index is windowPat_*4+(speaker-1); for example, windowPat_ 1
				// with speaker 2 gives 5, and with speaker 0 (treated as 4) gives 7.
				cmpWindow_.Debag_NextPage(_data.mainText_,0,_data.windowPat_*4+(_data.speakerNumber_-1),_data.textMoment_,(int)_data.textSpeed_);
				cmpNameWindow_.SetCharNameWindow(_data.speakerNumber_,_data.nameText_);
				break;
			case SCENEEXE.Char_End:
				//キャラ
				cmpCharA_.SetCharacter(_data.charL_.name_,_data.charL_.endExePat_,_data.charL_.face_,0.5f);
				cmpCharB_.SetCharacter(_data.charR_.name_,_data.charR_.endExePat_,_data.charR_.face_,0.5f);
				break;
			case SCENEEXE.BG_End:
				//背景
				cmpBG_.SetBackGround(_data.bgName_,_data.bgEndExePat_,2f);
				break;
			}
		break;
		case AdventureData.SCENETYPE.novel_lt:
		case AdventureData.SCENETYPE.novel_ct:
		case AdventureData.SCENETYPE.novel_cm:
			switch(nowExe_) {
			case SCENEEXE.BG_Draw:
				//背景
				cmpBG_.SetBackGround(_data.bgName_,_data.bgStartExePat_,2f);
				break;
			case SCENEEXE.Char_Draw:
			case SCENEEXE.Char_End:
				//キャラ
				NextExe(2);
				break;
			case SCENEEXE.Text_Draw:
				//テキスト
				NextExe(3);
				cmpWindow_.Debag_NextPage(_data.mainText_,(int)_data.sceneType_,0,_data.textMoment_,(int)_data.textSpeed_);
				cmpNameWindow_.CleanScreen();
				break;
			case SCENEEXE.BG_End:
				//背景
				cmpBG_.SetBackGround(_data.bgName_,_data.bgEndExePat_,2f);
				break;
			}
		break;
		case AdventureData.SCENETYPE.storytitle:
			switch(nowExe_) {
			case SCENEEXE.BG_Draw:
				//背景
				cmpBG_.SetBackGround("AdventureParts/storyTitle",CmpAdventureBackGround.BGEXEPAT.FadeIn_Alpha,2f);
				break;
			case SCENEEXE.Char_Draw:
			case SCENEEXE.Char_End:
				//キャラ
				NextExe(2);
				// Char_End comes right before WaitTap, so the two-second title wait counts from
				// this point.
				if(nowExe_==SCENEEXE.Char_End) {
					titleTime.SetTime();
				}
				break;
			case SCENEEXE.Text_Draw:
				//テキスト
				NextExe(3);
				cmpWindow_.Debag_NextPage(_data.mainText_,4,0,_data.textMoment_,(int)_data.textSpeed_);
				cmpNameWindow_.CleanScreen();
				break;
			case SCENEEXE.BG_End:
				//背景
				cmpBG_.SetBackGround("AdventureParts/storyTitle",CmpAdventureBackGround.BGEXEPAT.FadeOut_Black,2f);
				break;
			}
		break;
		case AdventureData.SCENETYPE.placename:
			switch(nowExe_) {
			case SCENEEXE.BG_Draw:
				//テキストだけ先で表示
				cmpWindow_.Debag_NextPage(_data.mainText_,5,0,_data.textMoment_,(int)_data.textSpeed_);
				cmpNameWindow_.CleanScreen();
				break;
			case SCENEEXE.Char_Draw:
			case SCENEEXE.Char_End:
				//キャラ
				NextExe(2);
				break;
			case SCENEEXE.Text_Draw:
				//テキスト
				NextExe(3);
				//背景
				cmpBG_.SetBackGround(_data.bgName_,_data.bgStartExePat_,2f);
				break;
			case SCENEEXE.BG_End:
				//背景
				cmpBG_.SetBackGround(_data.bgName_,_data.bgEndExePat_,2f);
				break;
			}
			break;
		case AdventureData.SCENETYPE.charstate:
			switch(nowExe_) {
			case SCENEEXE.BG_Draw:
				//背景
				cmpBG_.SetBackGround(_data.bgName_,_data.bgStartExePat_,2f);
				break;
			case SCENEEXE.Char_Draw:
				//キャラ
				cmpCharA_.SetCharacter(_data.charL_.name_,_data.charL_.startExePat_,_data.charL_.face_,0.5f);
				cmpCharB_.SetCharacter(_data.charR_.name_,_data.charR_.startExePat_,_data.charR_.face_,0.5f);
				break;
			case SCENEEXE.Text_Draw:
				// Adds only 1, so charstate pages need three more completions to leave Text_Draw;
				// the window index is 6+(speaker-1), for example 6 for speaker 1.
				NextExe();
				//windowテキスト
				cmpCharA_.SetCharacter(_data.charL_.name_,_data.charL_.productionPat_,_data.charL_.face_,0.5f);
				cmpCharB_.SetCharacter(_data.charR_.name_,_data.charR_.productionPat_,_data.charR_.face_,0.5f);
				cmpWindow_.Debag_NextPage(_data.mainText_,6+(_data.speakerNumber_-1),0,true,100);
				cmpNameWindow_.CleanScreen();
				break;
			case SCENEEXE.Char_End:
				//キャラ
				cmpCharA_.SetCharacter(_data.charL_.name_,_data.charL_.endExePat_,_data.charL_.face_,0.5f);
				cmpCharB_.SetCharacter(_data.charR_.name_,_data.charR_.endExePat_,_data.charR_.face_,0.5f);
				break;
			case SCENEEXE.BG_End:
				//背景
				cmpBG_.SetBackGround(_data.bgName_,_data.bgEndExePat_,2f);
				break;
			}
			break;
		}
	}
	
	/// <summary>
	/// Clears the screen and jumps to BG_End of the last page with updating_ set, so the next
	/// Update passes the last page and SetOrderData calls AdvEnd.
	/// </summary>
	public void SkipButton() {
		cmpWindow_.CleanScreen(false);
		cmpNameWindow_.CleanScreen();
		cmpCharA_.CleanScreen();
		cmpCharB_.CleanScreen();
		
		nowPage_=allData_.Length-1;
		nowExe_=SCENEEXE.BG_End;
		updating_=true;
	}
	
	/// <summary>
	/// Gives every child component a reference to this object. It also makes a screen tap reach
	/// both this object's TapScreen and the window's own tap handling.
	/// </summary>
	private void SetAllPath() {
		playerName_=Singleton<UserDataManager>.instance.UserName;
		cmpWindow_.mainPath(this);
		cmpBG_.mainPath(this);
		cmpCharA_.mainPath(this);
		cmpCharB_.mainPath(this);
		cmpNameWindow_.mainPath(this);
		cmpSkip_.mainPath(this);

        EventDelegate.Set(screenPanel_.onClick, delegate(){
            TapScreen();
            cmpWindow_.TapScreen();
        });
	}
	
	/// <summary>
	/// At BG_End of the last page, this ends the story at once instead of counting a completion.
	/// </summary>
	public void NextExe() {
		if(nowExe_==SCENEEXE.BG_End&&nowPage_==allData_.Length-1) {
			AdvEnd();
		} else {
			NextExe(1);
		}
	}
	private void NextExe(int plus) {
		updatingCount_+=plus;
		if(nowExe_==SCENEEXE.Text_Draw)
		{
			TraceLogUtility.Log("NextExe count:"+updatingCount_);
		}
	}

	private void LoadJsonData() {
		allData_=AdventureData.GetData(loadFileName_,loadStoryName_);
	}
	
	private void LoadJsonData(JsonData _json) {
		allData_=AdventureData.GetData(_json);
	}

	private string SetDefaultText()
	{
		return "C#あ\n";
	}

	/// <summary>
	/// Gathers every distinct non-empty name from the right and then the left character slot of all
	/// pages, keeping first-seen order.
	/// </summary>
	private string[] GetStoryCharImgName()
	{
		ArrayList _nsd=new ArrayList();

		if(allData_!=null)
		{
			for(int i=0;i<allData_.Length;i++)
			{
				for(int j=0;j<2;j++)
				{
					string _imgName=j==0?allData_[i].charR_.name_:allData_[i].charL_.name_;

					if(_imgName==null){continue;}

					if(_imgName.Length==0){continue;}

					if(_nsd.IndexOf(_imgName)>-1){continue;}

					_nsd.Add(_imgName);
				}
			}
		}
		return CommonUtility.ListToArray<string>(_nsd);
	}

	private string[] GetStoryBgmName()
	{
		ArrayList _nsd=new ArrayList();

		if(allData_!=null)
		{
			for(int i=0;i<allData_.Length;i++)
			{
				string _soundName = allData_[i].bgmName_;

				if(_soundName==null){continue;}

				if(_soundName.Length==0){continue;}
				
				if(_nsd.IndexOf(_soundName)>-1){continue;}
				
				_nsd.Add(_soundName);
			}
		}
		return CommonUtility.ListToArray<string>(_nsd);
	}
	private string[] GetStorySEName()
	{
		ArrayList _nsd=new ArrayList();
		
		if(allData_!=null)
		{
			for(int i=0;i<allData_.Length;i++)
			{
				string _soundName = allData_[i].seName_;
				
				if(_soundName==null){continue;}
				
				if(_soundName.Length==0){continue;}
				
				if(_nsd.IndexOf(_soundName)>-1){continue;}
				
				_nsd.Add(_soundName);
			}
		}
		return CommonUtility.ListToArray<string>(_nsd);
	}

	/// <summary>
	/// Names that CmpAdventureBackGround.CheckSpecialText reports are not preloaded; they are not
	/// treated as sprite names.
	/// </summary>
	private string[] GetStoryBGName()
	{
		ArrayList _nsd=new ArrayList();
		
		if(allData_!=null)
		{
			for(int i=0;i<allData_.Length;i++)
			{
				string _imgName=allData_[i].bgName_;
				
				if(_imgName==null){continue;}
				
				if(CmpAdventureBackGround.CheckSpecialText(_imgName)){continue;}
				
				if(_nsd.IndexOf(_imgName)>-1){continue;}
				
				_nsd.Add(_imgName);
			}
		}
		return CommonUtility.ListToArray<string>(_nsd);
	}
	
	/// <summary>
	/// Advances out of WaitTap like a tap, but without the button sound or the tapDelegate_ check,
	/// and never on a storytitle page.
	/// </summary>
	public void NextStart()
	{
		//タイトル以外はタップで次へ進む
		if(nowExe_==SCENEEXE.WaitTap)
		{
			if(allData_[nowPage_].sceneType_!=AdventureData.SCENETYPE.storytitle)
			{
				updating_=true;
			}
		}
	}
	public void SetStartFlag(bool _flag)
	{
		startFlag_=_flag;
	}
	
	public void TapScreen()
	{
		// A tap counts only while running and loaded, with no stage change pending, at WaitTap,
		// and not on a title page; a tap at any other moment is ignored.
		if(startFlag_&&init_&&!updating_&&nowExe_==SCENEEXE.WaitTap&&allData_[nowPage_].sceneType_!=AdventureData.SCENETYPE.storytitle)
		{
		    Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.BUTTON), 1f);

            if(tapDelegate_!=null)
            {
                updating_=tapDelegate_(nowPage_);
            }
            else
            {
                updating_=true;
            }
		}
	}

	public Sprite GetUnitSprite(string _imgName)
	{
		if(unitSprites_!=null&&unitSprites_.ContainsKey(_imgName))
		{
			return unitSprites_[_imgName].caraSprite_;
		}

		return null;
	}

	/// <summary>
	/// Returns null when the character is not cached or has no face sprite at that index.
	/// </summary>
	public Sprite GetUnitFaceSprite(string _imgName,int _index)
	{
		if(unitSprites_!=null&&unitSprites_.ContainsKey(_imgName)&&unitSprites_[_imgName].faceSprite_.ContainsKey(_index))
		{
			return unitSprites_[_imgName].faceSprite_[_index];
		}
		
		return null;
	}

	public Sprite GetBGSprite(string _imgName)
	{
		if(bgSprites_!=null&&bgSprites_.ContainsKey(_imgName))
		{
			return bgSprites_[_imgName];
		}
		return null;
	}

	public string playerName
	{
		get
		{
			return playerName_;
		}
	}
}
