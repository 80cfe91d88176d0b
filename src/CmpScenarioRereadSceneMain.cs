/*
 * Lists the player's previously read scenarios grouped by chapter and replays a chosen one. At
 * startup the history is fetched, grouped into `ChapterData` by group id, and stage icons are
 * loaded into `imageList_` before chapter rows are created, because row creation reads those
 * sprites. Tapping a chapter clears the shared story list and lets that chapter build its story
 * buttons. Tapping a story fetches the scenario, wraps it as adventure JSON and starts the
 * adventure while the main UI is hidden, restoring it when the adventure ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// 過去のシナリオを読むメイン
/// </summary>
public class CmpScenarioRereadSceneMain : CmpBaseScene
{
	public GameObject		preChapter_;
	public UIScrollView		chapterScrollView_;
	public UIGrid			chapterGrid_;

	public UIScrollView		storyScrollView_;

	public GameObject		objListNone_;

	public GameObject		objMain_;
	public GameObject		objBackGround_;

	private Dictionary<string, Sprite> imageList_;

	public override void _Awake()
	{}

	public override void _OnDestroy ()
	{}

	public override void _Start ()
	{
		StartCoroutine( _LoadAllData() );
	}

	public override void _Update ()
	{}

	#region Load

	/// <summary>
	/// すべてのデータをロード.
	/// </summary>
	private IEnumerator	_LoadAllData()
	{
		ShowLoadingDialog();

		yield return 0;

		Dictionary<int, ChapterData>	data = null;
		// `isFin` is set in both branches so the wait ends either way. `error` stops this run,
		// because the retry dialog starts a fresh `_LoadAllData`.
		bool isFin = false;
		bool	error = false;

		Singleton<API.Connector>.instance.GetHistoryScenario
		(
			(_res) =>
			{
				if( _res.isSuccess() == true )
					data = GetHistoryData( _res.json_ );
				else
				{
					error = true;
					Singleton<API.Connector>.instance.LaunchError( _res,	GameObject.Find("UI Root"),	( Dialog.DialogButtonType _type ) =>
					{
						if ( _type == Dialog.DialogButtonType.Positive )
						{
							StartCoroutine( _LoadAllData () );
						}
					}, false);
				}
				isFin = true;
			}
		);

		while( isFin == false )
			yield return 0;

		if( error == true )	yield break;

		yield return StartCoroutine( LoadImage() );

		// An empty or missing history shows the "no list" object instead of chapter rows.
		if( data != null  && data.Count > 0 )
		{
			objListNone_.SetActive( false );
			yield return	StartCoroutine( CreateItem( data ) );
		}
		else
		{
			objListNone_.SetActive( true );
		}

		yield return 0;

		DismissLoadingDialgog( null );
	}

	/// <summary>
	/// シナリオデータ取得.
	/// </summary>
	/// <param name="_scenarioId">Scenario identifier.</param>
	private IEnumerator _GetScenarioData( int _scenarioId )
	{
		ShowLoadingDialog();

		bool isFin = false;
		Singleton<API.Connector>.instance.GetScenario( ( API.Response _res ) =>
		{
			if ( _res.isSuccess () )
			{
				// `CreateAdv` dismisses the loading dialog once the adventure has been launched or
				// skipped.
				StartCoroutine (CreateAdv (CreateAdventureJson (_res.json_)));
				isFin = true;
			}
			else
			{
				Singleton<API.Connector>.instance.LaunchError(
					_res,
					GameObject.Find("UI Root"),
					( Dialog.DialogButtonType _type ) =>
					{
						if ( _type == Dialog.DialogButtonType.Positive )
						{
							StartCoroutine(_GetScenarioData (_scenarioId));
						}
					}, false);
			}
			isFin = true;
		}, _scenarioId);

		while( isFin == false )
			yield return 0;
	}

	/// <summary>
	/// 画像を読み込む.
	/// </summary>
	private IEnumerator	LoadImage()
	{
		if( imageList_ == null )	imageList_ = new Dictionary<string, Sprite>();
		imageList_.Clear();

		yield return 0;

		Dictionary<int, MasterHuntingStageData> master = MasterHuntingStageData.Load();

		Dictionary<string, HuntingStageItemAsset>	spriteList = new Dictionary<string, HuntingStageItemAsset>();

		HuntingStageItemAsset.Callback load_end = (HuntingStageItemAsset _data) =>
		{
			if( _data == null ) return;

			spriteList[ _data.imgName_ ] = _data;

			StartCoroutine( _data.ReadIcon( ( Sprite _sprite ) =>
			{
				if( _sprite == null )
				{
					// Entries whose icon fails to load are removed, so the completion check below
					// does not wait on them.
					spriteList.Remove(_data.imgName_);
				}
			}));
		};

		// Stage image names are mapped from "bg_" to "stage_", e.g. "bg_003" becomes "stage_003",
		// matching the names used by `GetChapterImageName`.
		foreach( MasterHuntingStageData stage in master.Values )
		{
			string imgName;
			{
				string iconName = stage.image_;
				imgName = iconName.Replace("bg_", "stage_");
			}
			if( spriteList.ContainsKey( imgName ) == true )	continue;

			// The null placeholder marks the name as requested, so the same image is not loaded
			// twice while its callback is pending.
			spriteList[ imgName ] = null;
			HuntingStageItemAsset.Load( imgName, load_end );

			yield return 0;
		}

		bool	ret = false;

		// Finishes only when every remaining entry has both an asset and an icon. Pending
		// placeholders keep the loop waiting.
		while( ret == false )
		{
			int	maxCount = spriteList.Count;
			int count = 0;
			foreach( KeyValuePair<string, HuntingStageItemAsset> pair in spriteList )
			{
				HuntingStageItemAsset asset = pair.Value;
				if( asset == null )										continue;
				if( asset.icon_ == null )								continue;

				count++;
			}

			if( count == maxCount ) ret = true;

			yield return 0;
		}

		foreach( KeyValuePair<string, HuntingStageItemAsset> pair in spriteList )
		{
			HuntingStageItemAsset asset = pair.Value;
			if( asset == null )				continue;

			imageList_[ asset.imgName_ ] = asset.icon_;
		}

		if( spriteList != null )
		{
			foreach( KeyValuePair<string, HuntingStageItemAsset> pair in spriteList )
			{
				if( pair.Value == null )		continue;

				// Icons are copied into `imageList_` first, and then every bundle is closed.
				pair.Value.CloseBundle();
			}

			spriteList.Clear();
			spriteList = null;
		}
	}

	/// <summary>
	/// 過去ストーリーを開始する.
	/// </summary>
	/// <param name="_id">_id.</param>
	private IEnumerator	_StartScenario( int _id )
	{
		ShowLoadingDialog();

		yield return 0;

		StartCoroutine( _GetScenarioData( _id ) );
	}
	#endregion

	#region Create

	/// <summary>
	/// アイテム作成.
	/// </summary>
	/// <param name="_dataList">Data list.</param>
	private IEnumerator	CreateItem( Dictionary<int, ChapterData> _dataList)
	{
		Dictionary<int, MasterHuntingStageData>	master = MasterHuntingStageData.Load();

		foreach( int id in _dataList.Keys )
		{
			if( _dataList[ id ] == null )	continue;
			// Chapters with no stories are skipped and get no row.
			if( _dataList[ id ].storyName_.Count == 0 ) continue;

			GameObject obj = NGUITools.AddChild(chapterGrid_.gameObject.gameObject, preChapter_);
			CmpScenarioRereadChapterItem cmpChapter = obj.GetComponent<CmpScenarioRereadChapterItem>();
			cmpChapter.SetStoryList( chapterScrollView_, storyScrollView_, _dataList[ id ].storyName_, id );
			cmpChapter.tapChapterDelegate_	= TapChapter;
			cmpChapter.tapStoryDelegate_	= TapStory;

			Sprite sprite = null;
			string imageName = GetChapterImageName( _dataList[ id ].imgName_ );
			if( imageList_.ContainsKey( imageName ) == true )
			{
				sprite = imageList_[ imageName ];
			}
			// A missing image leaves `sprite` null, and the row is still created.
			cmpChapter.SetSprite( sprite );
		}

		yield return 0;

		chapterGrid_.Reposition();
		chapterScrollView_.ResetPosition();
	}

	private JsonData CreateAdventureJson( JsonData _json )
	{
		JsonData adventureJson = null;
		StoryData storyData = null;

		// Returns null when there is no "scenario" key or the converted content is empty.
		// `CreateAdv` then starts no adventure.
		if( _json.IsKey ("scenario") == true )
		{
			JsonData json = _json.GetJson("scenario");
			if( json != null )	storyData = new StoryData( json );
		}

		if( storyData != null )
		{
			string	storyList = storyData.ConvertContentList();
			TraceLogUtility.Log( "listStr="+ storyList );
			if( string.IsNullOrEmpty( storyList ) == false )
			{
				// The converted entries are wrapped as the array of a "story" object, e.g.
				// `{"story":[ ... ]}`.
				string listStr = "{\"story\":[" +	storyList +	"]}";
				JsonData jsonData = new JsonData();
				jsonData.Parse( listStr );
				adventureJson = jsonData;
			}
			else
			{
				TraceLogUtility.Log( "not adventure json" );
			}
		}
		return adventureJson;
	}

	/// <summary>
	/// 自身の履歴データを取得する.
	/// </summary>
	private Dictionary<int, ChapterData>	GetHistoryData( JsonData _json )
	{
		Dictionary<int, ChapterData>	dataList = new Dictionary<int, ChapterData>();

		JsonData[] histories = _json.GetJsonArray( "history_list" );
		if ( histories != null && histories.Length > 0 )
		{
			TraceLogUtility.Log( "in HistoryData" );
			foreach ( JsonData history in histories )
			{
				if (history == null) continue;

				int groupId = history.GetInt("group_id");
				// Entries are grouped by "group_id". A later non-empty "image" overwrites the
				// chapter image, and a repeated scenario id keeps its first name.
				if( dataList.ContainsKey( groupId ) == false )
				{
					dataList[ groupId ] = new ChapterData();
				}

				string imgName = history.GetString( "image" );
				if( string.IsNullOrEmpty( imgName ) == false )
				{
					dataList[ groupId ].imgName_ = imgName;
				}

				int scenarioId = history.GetInt("id");
				if( dataList[ groupId ].storyName_.ContainsKey( scenarioId ) == true )
				{
					continue;
				}

				string scenarioName = history.GetString( "name" );
				dataList[ groupId ].storyName_[ scenarioId ] = scenarioName;
			}
		}

		return	dataList;
	}

	private IEnumerator CreateAdv(JsonData _adventureJson)
	{
		yield return 0;

		if( _adventureJson != null)
		{
			CmpAdventureMain cmpAdv = AdventureCall.CallAdventure(GameObject.Find("UI Root"), _adventureJson, this);
			VisibleMainObject( false );

			cmpAdv.endDelegate_ = () =>
			{
				VisibleMainObject( true );
			};
		}

		yield return 0;

		DismissLoadingDialgog( null );
	}

	/// <summary>
	/// メイン画面を表示＆非表示にする
	/// </summary>
	/// <param name="_visible">If set to <c>true</c> visible.</param>
	private void	VisibleMainObject( bool _visible )
	{
		// The main UI is moved 1000 units up rather than deactivated, while the background is
		// toggled.
		objMain_.transform.localPosition = new Vector3( 0f, _visible ? 0f:1000f, 0f );
		objBackGround_.SetActive( _visible );
	}

	#endregion

	#region UI

	public void	TapChapter( CmpScenarioRereadChapterItem _cmpItem )
	{
		// Destroys every button under the shared story view, removing the previous chapter's
		// stories before the tapped chapter builds its own.
		UIButton[]	list = storyScrollView_.GetComponentsInChildren<UIButton>();
		if( list != null )
		{
			foreach( UIButton button in list )
			{
				Destroy( button.gameObject );
			}
		}

		StartCoroutine( _cmpItem.CreateItem() );
	}

	public void	TapStory( int _chapterId, int _storyId )
	{
		// Only the story id is used to start the scenario, and the chapter id is ignored.
		StartCoroutine( _StartScenario( _storyId ) );
	}

	private string	GetChapterImageName( string _imageName )
	{
		// "stage_001" is used when the chapter has no image name.
		string	imageName = "stage_001";

		if( string.IsNullOrEmpty( _imageName ) == false )
			imageName = _imageName.Replace("bg_", "stage_");

		return imageName;
	}

	/// <summary>
	/// 戻るボタン押下.
	/// </summary>
	public void TapBackButton()
	{
		Singleton<FadeManager>.instance.LoadLevel("OtherMenuScene");
	}

	#endregion

	/// <summary>
	/// 章データ
	/// </summary>
	private class ChapterData
	{
		/// <summary>
		/// `imgName_` starts as an empty string. `storyName_` maps scenario id to scenario name for
		/// this chapter.
		/// </summary>
		public string						imgName_;
		public Dictionary<int, string>		storyName_;
		public ChapterData()
		{
			imgName_ = string.Empty;
			storyName_ = new Dictionary<int, string>();
		}
	}
}
