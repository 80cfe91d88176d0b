/*
 * Represents one chapter row in the past-scenario list, holding that chapter's stories and
 * building their buttons into a story scroll view shared by all chapters. `SetStoryList` must be
 * called before `CreateItem`, because it fills `storyList_` and sets the grid that the buttons go
 * into. Taps are forwarded to the owner through the two delegate fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 過去のシナリオを読む 章別コンポーネント
/// </summary>
public class CmpScenarioRereadChapterItem : MonoBehaviour
{
	public delegate void	TapChapterDelegate( CmpScenarioRereadChapterItem _cmpItem );
	public delegate void	TapStoryDelegate( int _chapterId, int _storyId );

	public TapChapterDelegate	tapChapterDelegate_;
	public TapStoryDelegate		tapStoryDelegate_;

	public UI2DSprite		sprite_chapter_;
	public UILabel			label_chapterName_;
	public UIDragScrollView	dragScrollView_;

	public UIScrollView	storyScrollView_;
	public UIGrid		storyItemParent_;
	public GameObject	preStoryItem_;

	private List<StoryItem>	storyList_;

	private int	chapterId_;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// ストーリーリストをセット.
	/// </summary>
	/// <param name="_chapterScrollView">Chapter scroll view.</param>
	/// <param name="_storyScrollView">Story scroll view.</param>
	/// <param name="_dataList">Data list.</param>
	/// <param name="_chapterId">Chapter identifier.</param>
	public void	SetStoryList( UIScrollView _chapterScrollView, UIScrollView _storyScrollView, Dictionary<int, string> _dataList, int _chapterId )
	{
		dragScrollView_.scrollView = _chapterScrollView;
		chapterId_ = _chapterId;
		storyScrollView_ = _storyScrollView;
		storyItemParent_ = _storyScrollView.GetComponentInChildren<UIGrid>();

		string chapterName = "---";
		// The chapter title comes from the scenario group master keyed by chapter id, and "---" is
		// shown when the id is absent.
		Dictionary<int, string> nameList = MasterScenario.LoadHuntScenarioGroup();
		if( nameList.ContainsKey( chapterId_ ) == true )
		{
			chapterName = nameList[ chapterId_ ];
		}

		label_chapterName_.text = chapterName;

		// The list is cleared so that calling this again replaces the stories instead of appending
		// to them.
		if( storyList_ == null )	storyList_ = new List<StoryItem>();
		storyList_.Clear();

		foreach( int id in _dataList.Keys )
		{
			StoryItem item = new StoryItem();
			item.SetID( id );
			item.SetName( _dataList[ id ] );
			storyList_.Add( item );
		}
	}

	/// <summary>
	/// 章の画像をセット.
	/// </summary>
	/// <param name="_sprite">Sprite.</param>
	public void	SetSprite( Sprite _sprite )
	{
		sprite_chapter_.sprite2D = _sprite;
	}

	public IEnumerator	CreateItem()
	{
		foreach( StoryItem item in storyList_ )
		{
			// One button is created per frame. The grid is repositioned after each one, so the
			// list grows visibly.
			GameObject obj = NGUITools.AddChild(storyItemParent_.gameObject, preStoryItem_);
			// `TapStory` finds the story by this object name, so it must stay unique per story id.
			obj.name = "storyItem"+ item.storyId;
			item.SetTouchItem( obj.GetComponent<UIButton>() );
			EventDelegate eventDelegate = new EventDelegate( this, "TapStory" );
			// The new button object is bound as the `TapStory` argument, so a click passes its own
			// GameObject.
			eventDelegate.parameters[0].obj	= obj;
			item.uiButton.onClick.Add( eventDelegate );
			obj.GetComponent<UIDragScrollView>().scrollView = storyScrollView_;
			storyItemParent_.Reposition();

			yield return 0;
		}

		storyScrollView_.ResetPosition();
	}

	#region UI

	public void	TapChapter()
	{
		if( tapChapterDelegate_ != null )
			tapChapterDelegate_(this);
	}

	public void	TapStory( GameObject _item )
	{
		// Stays 0 when no item name matches the tapped object. If several items match, the last
		// one wins.
		int	storyId = 0;
		foreach( StoryItem storyItem in storyList_ )
		{
			if( storyItem == null )							continue;
			if( storyItem.uiButton.gameObject.name != _item.name )	continue;
			storyId = storyItem.storyId;
		}

		if( tapStoryDelegate_ != null )
			tapStoryDelegate_(chapterId_, storyId);
	}

	#endregion

	private class StoryItem
	{
		private UIButton	uiButton_;
		private UILabel		label_storyName_;
		private string		storyName_;
		private int			storyId_;
		public StoryItem()
		{}

		public void	SetID( int _storyId )
		{
			storyId_ = _storyId;
		}

		public	UIButton	uiButton	{ get{ return uiButton_; }}
		public	int			storyId		{ get{ return storyId_; }}

		public void	SetTouchItem( UIButton _uiButton )
		{
			uiButton_ = _uiButton;
			if( uiButton_ == null )
				label_storyName_ = null;
			else
				label_storyName_ = uiButton_.GetComponentInChildren<UILabel>();
			// Re-applies the name stored by the earlier `SetName` call, since no label existed
			// before the button was attached.
			SetName( storyName_ );
		}

		public void	SetName( string _storyName )
		{
			storyName_ = _storyName;

			if( label_storyName_ != null)
				label_storyName_.text = _storyName;
		}
	}
}
