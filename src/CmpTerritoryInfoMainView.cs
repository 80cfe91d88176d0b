/*
 * Main info view of the territory war top screen. It holds an info badge, a banner, event-date and
 * description labels, and a set of scroll views of which only one is shown at a time. The
 * lifecycle overrides are empty, so all work happens in the setters the owner calls.
 */
using UnityEngine;

public class CmpTerritoryInfoMainView : CmpTerritoryViewBase
{
	#region 定数
	static public readonly string	WAR_SCEDULE_TEXT	=	"期限：{0}～{1} まで";
	#endregion

	#region 変数
	public UILabel		textInfo_		= null;
	public UISprite		imgInfo_		= null;

	public UI2DSprite	imgBanner_		= null;
	public UILabel		textEventDate_	= null;
	public UILabel		textDescriptionText_ = null;

	public CmpTerritoryInfoMainScrollView[] scrollViews = null;
	#endregion

	#region 定数
	public enum ScrollViewType
	{
		ALL,
		NOT_EVENT_DATE, // 期間表示のないViewが来た場合
	}
	private static readonly Vector3 InvisibleAnchorScroll = new Vector3(1000.0f, 0.0f, 0.0f);
	private static readonly Vector3 VisibleAnchorScroll = Vector3.zero;
	#endregion

	#region コンポーネント処理
	public override void _Awake()
	{

	}

	public override void _Start()
	{

	}

	public override void _Update()
	{
		
	}

	public override void _OnDestroy()
	{
	}
	
	protected override void DoSetVisible()
	{
	}
	#endregion

	#region Setter and Getter
	public void setScrollViewType( ScrollViewType type)
	{
		// Each array slot maps to the ScrollViewType with the same numeric value: ALL at 0 and
		// NOT_EVENT_DATE at 1. The chosen view is placed at the origin, the others are moved 1000
		// units along x, and every view that exists is scrolled back to the top.
		for(int i = 0; i < scrollViews.Length; ++i)
		{
			if(scrollViews[i] != null)
			{
				if(i == (int)type )
				{
					scrollViews[i].transform.localPosition = VisibleAnchorScroll;
				}
				else
				{
					scrollViews[i].transform.localPosition = InvisibleAnchorScroll;
				}
				scrollViews[i].ResetPostion();
			}
		}
	}

	/// <summary>
	/// テキストInfoを設定する
	/// </summary>
	/// <param name="visible">表示非表示</param>
	/// <param name="text">表示文言</param>
	public void	setVisibleTextInfo(bool visible, string text = "")
	{
		if(imgInfo_ != null) {
			if(visible) {
				// 表示にする
				imgInfo_.alpha = 255;

				if(textInfo_ != null) {
					textInfo_.text = text;
				}
			}
			else {
				// Hiding only clears the badge's alpha and leaves the old text in place. Text is
				// written only when showing and only if textInfo_ exists.
				imgInfo_.alpha = 0;
			}
		}
	}

	/// <summary>
	/// お知らせ期間テキストをセットする
	/// </summary>
	/// <param name="text">お知らせ期間</param>
	public void	setTextEventDate(string text)
	{
		if( textEventDate_ != null )
		{
			textEventDate_.text	= text;
		}
	}
	
	/// <summary>
	/// 説明文テキストをセットする
	/// </summary>
	/// <param name="text">説明文</param>
	public void	setTextDescriptionText(string text)
	{
		if( textDescriptionText_ != null )
		{
			textDescriptionText_.text	= text;
		}
	}

	/// <summary>
	/// バナーにセットする
	/// </summary>
	/// <param name="_sprite">バナー画像</param>
	public void	setImgBanner(Sprite _sprite)
	{
		if( imgBanner_ != null )
		{
			imgBanner_.sprite2D = _sprite;
		}
	}
	#endregion
}
