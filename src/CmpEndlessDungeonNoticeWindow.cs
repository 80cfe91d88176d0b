/*
 * Shows a single notice image inside a UI window, keeping the image hidden until a sprite has been
 * assigned. Each time the window is viewed, ViewSetup reuses a sprite cached from an earlier load,
 * or else it loads the notice asset and reads its dungeon_notice image. Both paths end in
 * SetImage, which waits one frame, caches the sprite in noticeSprite_ and enables the image.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;









/// <summary>
/// 通知ウィンドウコンポーネント.
/// </summary>
public class CmpEndlessDungeonNoticeWindow : CmpUIWindow
{
	/// <summary>
	/// イメージ画像.
	/// （仕方なく作ったので、汎用性がない）
	/// </summary>
	public UI2DSprite infoImage_;
	/// <summary>
	/// エンドレスダンジョンお知らせ画面.
	/// </summary>
	private Sprite noticeSprite_ = null;



	/// <summary>
	/// 破棄時処理.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		infoImage_ = null;
		noticeSprite_ = null;
	}



	/// <summary>
	/// 初期化.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();


		// The image starts disabled, so nothing is drawn before SetImage supplies a sprite.
		if(infoImage_ != null)
		{
			infoImage_.enabled = false;
		}
	}


	/// <summary>
	/// 開く時の処理.
	/// </summary>
	protected override void OpenSetup()
	{
		base.OpenSetup();

	}

	/// <summary>
	/// 閉じる時の処理.
	/// </summary>
	protected override void CloseSetup()
	{
		base.CloseSetup();
	}

	/// <summary>
	/// 表示する時の処理.
	/// </summary>
	protected override void ViewSetup()
	{
		base.ViewSetup();

		// After the first successful load the sprite is cached, so opening the window again skips
		// the asset load.
		if(noticeSprite_ != null)
		{
			StartCoroutine(SetImage(noticeSprite_));
		}
		else
		{
			StartCoroutine(LoadNoticeImage());
		}
	}




	//-----------------------------


	/// <summary>
	/// エンドレスダンジョンお知らせ画像を読み込む.
	/// </summary>
	private IEnumerator LoadNoticeImage()
	{
		yield return 0;

		EndlessNoticeAsset.Load((_asset) =>
						{
							// If the asset is null or did not succeed, nothing happens and the
							// image stays hidden. No sprite is cached in that case, so the next
							// view tries the load again.
							if (_asset != null && _asset.isSuccess())
							{
								StartCoroutine(_asset.ReadImage(EndlessNoticeAsset.ImageList.dungeon_notice,
																(_sprite) => { StartCoroutine(SetImage(_sprite)); }));
							}
						});
	}

	/// <summary>
	/// 通知画像を設定する.
	/// </summary>
	private IEnumerator SetImage(Sprite _sprite)
	{
		yield return 0;

		noticeSprite_ = _sprite;

		if (infoImage_ != null)
		{
			infoImage_.sprite2D = noticeSprite_;
			infoImage_.enabled = true;
		}
	}



	/// <summary>
	/// 閉じる.
	/// </summary>
	public void OnCloseButton()
	{
		Close();
	}
}
