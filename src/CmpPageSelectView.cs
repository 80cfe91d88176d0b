using UnityEngine;

//	ページ遷移共通コンポーネント
public class CmpPageSelectView : MonoBehaviour
{
	#region クラス定義:ボタン押下時の結果
	public enum ARROW_TAP_STATE {
		ARROW_NEXT,		// 矢印[進む]を押した
		ARROW_BACK,		// 矢印[戻る]を押した
		ARROW_FIRST,	// "最初"を押した
		ARROW_LAST,		// "最後"を押した
	}
	#endregion


	#region 変数
	public UILabel	pageBackLabel_	= null;	// ページ表示ラベル(戻る)
	public UILabel	pageNowLabel_	= null;	// ページ表示ラベル(現在ページ)
	public UILabel	pageNextLabel_	= null;	// ページ表示ラベル(進む)
	public UIButton	arrowBack_		= null;	// 矢印ボタン(戻る)
	public UIButton	arrowNext_		= null;	// 矢印ボタン(進む)
	public UIButton	arrowFirst_		= null;	// ページ最初
	public UIButton	arrowLast_		= null;	// ページ最後

	
	private int		maxPageNumber_	= 99;	// 最大ページ数
	private int		nowPage_		= 0;	// 現在のページ(ゼロ始まり)
	private bool	isPageChangeAutoUpdate_ = false;	// ページ変更ボタン押下時に、自動で画面のページ更新をするか

	public delegate void	OnArrowTap(ARROW_TAP_STATE state);
	public OnArrowTap		delegateOnArrowTap_	= null;
	#endregion

	#region コンポーネント定義
	// Use this for initialization
	void Start ()
	{
		// Runs after any SetInit called before Start, resetting the view to page 0 with the
		// current maximum.
		SetInit(maxPageNumber_, 0);
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	#endregion

	#region Setter and Getter
	/// <summary>
	/// ページ遷移初期化
	/// </summary>
	/// <param name="max">最大ページ数</param>
	/// <param name="now">現在可のページ</param>
	public void	SetInit(int max, int now)
	{
		// -1 never equals a valid page, so SetNumber below always refreshes the labels and the
		// back button.
		nowPage_	= -1;
		SetMaxPageNumber(max);
		SetNumber(now);
	}

	/// <summary>
	/// すすむ、もどる、はじめ、さいごボタン押下時、自動で現在ページの更新を行うか
	/// </summary>
	/// <param name="flag">falseなら自動更新を行わない</param>
	public void	SetPageChangeAutoUpdate(bool flag)
	{
		isPageChangeAutoUpdate_	= flag;
	}

	/// <summary>
	/// 遷移先のページを設定する
	/// </summary>
	/// <param name="nowPage">ページ数(ゼロ始まり)</param>
	public void	SetNumber(int nowPage)
	{
		// 変わってないときは処理しない
		if(nowPage == nowPage_) {
			return;
		}

		// 1ページ目であれば、「戻る」ボタンは押せない
		if (nowPage > 0)	arrowBack_.isEnabled	= true;
		else				arrowBack_.isEnabled	= false;

		// ページを反映する
		nowPage_ = nowPage;
		// Labels are one-based around the current page: page 0 shows 0, 1 and 2. The page is not
		// checked against maxPageNumber_ here, and the next arrow is left to SetNextEnabled.
		pageBackLabel_.text	= nowPage.ToString();
		pageNowLabel_.text	= (nowPage + 1).ToString();
		pageNextLabel_.text	= (nowPage + 2).ToString();
	}

	/// <summary>
		/// 次のページ(next)に遷移するかどうかを判定する.
		/// 次ページ遷移は、外部から最新のページ数に更新してもらい、外部でEnable()を呼ぶことで解除することが望ましい
		/// </summary>
		/// <param name="_isEnable">trueで次ページ遷移可</param>
		public void	SetNextEnabled(bool _isEnable)
		{
			arrowNext_.isEnabled	= _isEnable;
		}
		
		/// <summary>
		/// 現在のページ数を 0始まり で取得する
		/// </summary>
		/// <returns>表示しているページ数</returns>
		public int getNowPage()
		{
			return nowPage_;
		}

	/// <summary>
	/// 最大ページ数を設定する
	/// </summary>
	/// <param name="value">設定する上限ページ数</param>
	public void SetMaxPageNumber(int value)
	{
		maxPageNumber_ = value;
	}
	#endregion


	#region イベントハンドラ
	/// <summary>
	/// 矢印ボタン：Nextがタップされた際の処理
	/// </summary>
	public void OnTapArrowNext()
	{
		// ハンドラ登録済み
		if( delegateOnArrowTap_ != null ) {
			// Without a registered handler a tap does nothing, not even the automatic page change.
			if (isPageChangeAutoUpdate_)
				SetNumber(nowPage_ + 1);

			// タップした旨を連絡
			delegateOnArrowTap_(CmpPageSelectView.ARROW_TAP_STATE.ARROW_NEXT);
		}
	}

	/// <summary>
	/// 矢印ボタン：Backがタップされた際の処理
	/// </summary>
	public void OnTapArrowBack()
	{
		// ハンドラ登録済み
		if( delegateOnArrowTap_ != null ) {
			if (isPageChangeAutoUpdate_)
				SetNumber(nowPage_ - 1);

			// タップした旨を連絡
			delegateOnArrowTap_(CmpPageSelectView.ARROW_TAP_STATE.ARROW_BACK);
		}
	}
	

	/// <summary>
	/// ページ制御ボタン：ファーストがタップされた際の処理
	/// </summary>
	public void OnTapArrowFirst()
	{
		// ハンドラ登録済み
		if( delegateOnArrowTap_ != null ) {
			if (isPageChangeAutoUpdate_)
				SetNumber(0);

			// タップした旨を連絡
			delegateOnArrowTap_(CmpPageSelectView.ARROW_TAP_STATE.ARROW_FIRST);
		}
	}
	

	/// <summary>
	/// ページ制御ボタン：ラストがタップされた際の処理
	/// </summary>
	public void OnTapArrowLast()
	{
		// ハンドラ登録済み
		if( delegateOnArrowTap_ != null ) {
			// maxPageNumber_ counts pages, so the last zero-based page is one less.
			if (isPageChangeAutoUpdate_)
				SetNumber(maxPageNumber_ - 1);

			// タップした旨を連絡
			delegateOnArrowTap_(CmpPageSelectView.ARROW_TAP_STATE.ARROW_LAST);
		}
	}

	#endregion
}
