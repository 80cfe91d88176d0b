/*
 * Shows hunt-result EXP gains on a set of CmpExpCard children, driven by a state machine that
 * Update advances once per frame. When the open animation finishes, the window moves through bonus
 * display, then EXP counting, then end. Each waiting state counts used cards that reached a target
 * state and moves on when that count equals the length of the array given to SetAcquisition. A
 * press on the skip filter jumps once to the skip path, and the Next button closes the window only
 * after the end state is reached.
 */
using UnityEngine;
using System.Collections;

public class CmpHuntResultExpWindow : CmpUIWindow
{
	private enum WindowState
	{
		OpenAnim = 0,			// オープンAnimation.
		BonusSetup,				// ボーナスSetup.
		Bonus,					// ボーナス.
		ExpSetup,				// EXPSetup.
		Exp,					// EXP加算.
		ExpSkipSetup,			// EXPSkipSetup.
		ExpSkip,				// EXPSkip.
		EndSetup,				// 終了Setup.
		End,					// 終了.
	}
	
	public GameObject			expCardParent_		= null;			// 親オブジェクト.
	public GameObject			survivalParent_		= null;			// 生き残りオブジェクト親.
	public UIButton 			nextButton_			= null;			// 次へ.
	public CmpWindowSkipFilter	skipFilter_			= null;			// スキップフィルター.
	/// <summary>
	/// Set when Next closes the window, so later clicks do nothing until EndSetup or Initialize
	/// clears it.
	/// </summary>
	private bool isOverlap_ = false;									// 連打防止.
	private bool isBonus_ = false;										// ボーナスフラグ.
	private WindowState windowState_ =  WindowState.OpenAnim;			// ウィンドウステータス.
	/// <summary>
	/// Holds only non-null CmpExpCard children found in Awake; it stays null if expCardParent_ is
	/// unassigned.
	/// </summary>
	private ArrayList expCardList_ = null;								// EXPリスト.
	private ExpCard[] cardDataList_ = null;								// EXPカードデータ.
	private bool isNext_ = false;										// Nextボタンフラグ.
	private bool isExpSkipt_ = false;									// Exp飛び.
	
	/// <summary>
	/// OnDestroy.
	/// </summary>
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		this.expCardParent_ = null;
		this.survivalParent_ = null;
		this.nextButton_ = null;
		
		if( null != this.cardDataList_ ) {
			for( int i = 0; i < cardDataList_.Length; i++ ) {
				this.cardDataList_[i] = null;
			}
			this.cardDataList_ = null;
		}
		if( null != this.expCardList_ ) {
			this.expCardList_.Clear();
			this.expCardList_ = null;
		}
	}
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake()
	{
		// The card list is built before base.Awake, so it already exists when the base class
		// finishes its own setup.
		if (this.expCardParent_ != null)
		{
			var expCards = this.expCardParent_.GetComponentsInChildren<CmpExpCard>();
			this.expCardList_ = new ArrayList();
			if (expCards != null)
			{
				foreach (var expCard in expCards)
				{
					if (!expCard) continue;
					
					this.expCardList_.Add(expCard);
				}
			}
			expCards = null;
		}
		base.Awake();
		
		if( nextButton_ ) {
			nextButton_.gameObject.SetActive(true);
		}
		if( this.survivalParent_ != null ) {
			this.survivalParent_.SetActive( false );
		}
		// The filter starts hidden and is shown in ViewSetup; its press handler routes to ToSkip.
		if( this.skipFilter_ != null ) {
			this.skipFilter_.pressEventDelegate_ = OnSkipPressEvent;
			this.skipFilter_.SetActive( false );
		}
	}
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
		switch (this.windowState_)
		{
		// Starts every card's bonus update in a single frame, then waits in Bonus.
		case WindowState.BonusSetup:			// ボーナスSetup.
			
			// ボーナスなら生き残り表示.
			if (isBonus_ && (this.survivalParent_ != null))
			{
				this.survivalParent_.SetActive(true);
			}
			
			if( null != this.expCardList_ ) {
				foreach( CmpExpCard expCard in this.expCardList_ ) {
					if( false == expCard ) {
						continue;
					}
					expCard.StartBonusUpdate();
				}
			}
			
			this.windowState_ = WindowState.Bonus;
			break;
		case WindowState.Bonus:					// ボーナス.
			
			if( null != this.expCardList_ ) {
				int updateEndCount = 0;
				// Unused cards are skipped, so with a 3-entry data array the state advances once
				// three used cards report BonusEnd.
				for( int i = 0; i < this.expCardList_.Count; i++ ) {
					CmpExpCard expCard = ( CmpExpCard )this.expCardList_[ i ];
					if( null == expCard ) {
						continue;
					}
					if( false == expCard.isUse ) {
						continue;
					}
					if( CmpExpCard.State.BonusEnd == expCard.state_ ) {
						updateEndCount++;
					}
				}
				
				// ボーナスカードの数が更新終了したら.
				if( null != this.cardDataList_ && 
					this.cardDataList_.Length == updateEndCount ) {
					// EXP更新Setup.
					this.windowState_ = WindowState.ExpSetup;
				}
			}
			break;
		// Each card's EXP update starts in one frame, after all bonuses have finished.
		case WindowState.ExpSetup:				// EXPSetup.
			if( null != this.expCardList_ ) {
				foreach( CmpExpCard expCard in this.expCardList_ ) {
					if( false == expCard ) {
						continue;
					}
					expCard.StartExpUpdate();
				}
			}
			
			this.windowState_ = WindowState.Exp;
			break;
		case WindowState.Exp:					// EXP加算.
			if( null != this.expCardList_ ) {
				int endCount = 0;
				for( int i = 0; i < this.expCardList_.Count; i++ ) {
					CmpExpCard expCard = ( CmpExpCard )this.expCardList_[ i ];
					if( null == expCard ) {
						continue;
					}
					if( false == expCard.isUse ) {
						continue;
					}
					if( CmpExpCard.State.End == expCard.state_ ) {
						endCount++;
					}
				}
				
				// カードの数が更新終了したら.
				if( null != this.cardDataList_ && 
					this.cardDataList_.Length == endCount ) {
					// 終了Setup.
					this.windowState_ = WindowState.EndSetup;
				}
			} else {
				this.windowState_ = WindowState.EndSetup;
			}
			break;
			
		// Reached only through ToSkip; it can interrupt Bonus or Exp and tells every card to jump
		// to its final EXP.
		case WindowState.ExpSkipSetup:			// EXPSkipSetup.
			if( null != this.expCardList_ ) {
				foreach( CmpExpCard expCard in this.expCardList_ ) {
					if( false == expCard ) {
						continue;
					}
					expCard.SetExpSkip();
				}
			}
			
			// Marks the skip as done so further presses are ignored by ToSkip.
			this.isExpSkipt_ = true;
			this.windowState_ = WindowState.ExpSkip;
			break;
		case WindowState.ExpSkip:				// EXPSkip.
			if( null != this.expCardList_ ) {
				int endCount = 0;
				for( int i = 0; i < this.expCardList_.Count; i++ ) {
					CmpExpCard expCard = ( CmpExpCard )this.expCardList_[ i ];
					if( null == expCard ) {
						continue;
					}
					if( false == expCard.isUse ) {
						continue;
					}
					if( CmpExpCard.State.End == expCard.state_ ) {
						// Waits for the same End state as normal counting, so a skip still
						// finishes only when every used card reports End.
						endCount++;
					}
				}
				
				// カードの数が更新終了したら.
				if( null != this.cardDataList_ && 
					this.cardDataList_.Length == endCount ) {
					// 終了Setup.
					this.windowState_ = WindowState.EndSetup;
				}
			} else {
				this.windowState_ = WindowState.EndSetup;
			}
			break;
			
		// Opens the Next button and hides the skip filter so a late press cannot restart the skip.
		case WindowState.EndSetup:				// 終了Setup.
			this.isOverlap_ = false;
			this.isNext_ = true;
			if( this.skipFilter_ ) {
				this.skipFilter_.SetActive( false );
			}
			this.windowState_ = WindowState.End;
			break;
		case WindowState.End:					// 終了.
			break;
		}
	}
	
	/// <summary>
	/// Opens the setup.
	/// </summary>
	protected override void OpenSetup()
	{
		base.OpenSetup ();
		// Resets all flags and the state to OpenAnim, so a reopened window replays the whole
		// sequence.
		Initialize();
	}
	
	/// <summary>
	/// Views the setup.
	/// </summary>
	protected override void ViewSetup()
	{
		base.ViewSetup();
		if( this.skipFilter_ ) {
			this.skipFilter_.SetActive( true );
		}
	}
	
	/// <summary>
	/// Initialize this instance.
	/// </summary>
	private void Initialize()
	{
		this.isExpSkipt_ = false;	
		this.isOverlap_ = false;
		this.isNext_ = false;
		this.windowState_ = WindowState.OpenAnim;
	}
	
	/// <summary>
	/// Sets the acquisition.
	/// </summary>
	/// <param name="_cardList">Card list.</param>
	/// <param name="_bonus">If set to <c>true</c> bonus.</param>
	public void SetAcquisition(ExpCard[] _cardList, bool _bonus)
	{
		// The array is stored, not copied; its length is the target count for the Bonus, Exp and
		// ExpSkip states.
		this.cardDataList_ = _cardList;
		this.isBonus_ = _bonus;
		// Requires Awake to have built expCardList_; cards past the end of the data array get null
		// data.
		for( int i = 0; i < this.expCardList_.Count; i++ ) {
			CmpExpCard expCard = ( CmpExpCard )this.expCardList_[ i ];
			if( null == expCard ) {
				continue;
			}
			if( i < this.cardDataList_.Length ) {
				expCard.SetAcquisition( _cardList[ i ], this.isBonus_ );
			} else {
				expCard.SetAcquisition( null, this.isBonus_ );
			}
		}
	}

	/// <summary>
	/// スキップ処理へ.
	/// </summary>
	private void ToSkip()
	{
		// Ignores a second skip once ExpSkipSetup has run.
		if( this.isExpSkipt_ ) {
			return;
		}
		this.windowState_ = WindowState.ExpSkipSetup;
	}
	
	#region CmpUIWindow
	
	public override void OnAnimationFinish (CmpUITweenControl _uiControl)
	{
		// Only the finish of the open animation starts the bonus sequence; the state is set before
		// the base handler runs.
		if (this.state_ == State.Open) {
			this.windowState_ = WindowState.BonusSetup;
		}

		base.OnAnimationFinish (_uiControl);
	}

	#endregion
	
	
	#region UI
	
	/// <summary>
	/// 次へ押下
	/// </summary>
	public void OnClickNextButton()
	{
		// Next is ignored until EndSetup sets isNext_.
		if( !this.isNext_ ) {
			return;
		}
		
		if( this.isOverlap_ ) {
			return;
		}
		this.Close();
		this.isOverlap_ = true;
	}
	
	/// <summary>
	/// スキッププレスイベント.
	/// </summary>
	/// <param name="_isPressed">If set to <c>true</c> is pressed.</param>
	public void OnSkipPressEvent( bool _isPressed )
	{
		// Only the press, not the release, starts the skip.
		if( _isPressed ) {
			this.ToSkip();
		}
	}
	#endregion
}
