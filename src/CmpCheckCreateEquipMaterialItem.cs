/*
 * Shows one required-material row (bullet, name, amount and icon) for a smithy screen, driven by a
 * small state machine. SetData stores the strings, color and scene, activates the object and sets
 * Init. The next Update starts CreateItem once, which takes the icon atlas from the scene, fills
 * the widgets through ApplyView if HasData holds, waits one frame and then either stays in View or
 * hides the row through SetGone. UpdateValueData later changes only the amount and color of a row
 * that is already built.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// CmpCheckCreateEquipMaterialItem クラス
/// </summary>
public class CmpCheckCreateEquipMaterialItem : MonoBehaviour
{
	public static readonly string PrefabPath = "Prefabs/Smithy/CheckCreateEquipMaterialItem";
	/// <summary>
	/// Each component is a 0–255 value divided by 255 to fit Unity's 0–1 range, so alpha is 1.0. It
	/// is the text color until SetData supplies one.
	/// </summary>
	public static readonly Color NormalColor = new Color(253.0f/255.0f, 251.0f/255.0f, 220.0f/255.0f, 255.0f/255.0f);

	private enum State
	{
		Idle = 0,
		Init,
		Setting,
		View,
		Gone,
	}
	
	private State state_;
	
	// 操作セット
	public UILabel labelHeader_;
	public UILabel labelNecessaryMaterialName_;
	public UILabel labelNecessaryMaterialValue_;
	public UISprite spriteNecessaryMaterialIcon_;
	
	// 情報
	private CmpSmithyScene scene_;
	private string strMaterialName_;
	private string strMaterialValue_;
	private string strMaterialIconName_;
	private Color textColor_ = NormalColor;

	/// <summary>
	/// 開放
	/// </summary>
	void OnDestory()
	{
		labelHeader_ = null;
		labelNecessaryMaterialName_ = null;
		labelNecessaryMaterialValue_ = null;
		spriteNecessaryMaterialIcon_ = null;
		strMaterialName_ = null;
		strMaterialValue_ = null;
		strMaterialIconName_ = null;
		scene_ = null;
	}

	/// <summary>
	/// Unity イベント関数
	/// </summary>
	void Awake()
	{
		// 初期化
		Init();
	}

	/// <summary>
	/// Unity イベント関数
	/// </summary>
	void Start()
	{
	}

	/// <summary>
	/// Unity イベント関数
	/// </summary>
	void Update()
	{
		// Only Init and Gone do anything here; Idle, Setting and View leave the row alone.
		// Switching to Setting right after StartCoroutine stops the coroutine from being started
		// again on the next frame.
		switch(state_)
		{
		case State.Init:
			StartCoroutine(CreateItem());
			
			state_ = State.Setting;
			
			break;
		
		// 解放
		case State.Gone:
			// Once the object is inactive, Update stops running, so the row stays Idle until
			// SetData activates it again.
			gameObject.SetActive(false);
			
			state_ = State.Idle;
			
			break;
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void Init()
	{
		state_ = State.Idle;
	}

	/// <summary>
	/// 表示内容の反映
	/// </summary>
	private void ApplyView()
	{
		labelHeader_.text = "・";
		labelNecessaryMaterialName_.text = strMaterialName_;
		labelNecessaryMaterialValue_.text = strMaterialValue_;
		spriteNecessaryMaterialIcon_.spriteName = strMaterialIconName_;
		
		labelHeader_.color = textColor_;
		labelNecessaryMaterialName_.color = textColor_;
		labelNecessaryMaterialValue_.color = textColor_;
	}

	/// <summary>
	/// データが揃っているか
	/// </summary>
	private bool HasData()
	{
		// All three strings must be non-null and non-empty. For example, a name and icon with an
		// empty amount returns false, so the row is hidden after CreateItem.
		return !string.IsNullOrEmpty(strMaterialName_) && !string.IsNullOrEmpty(strMaterialValue_) && !string.IsNullOrEmpty(strMaterialIconName_);
	}

	/// <summary>
	/// アイテム構成
	/// </summary>
	private IEnumerator CreateItem()
	{
		// scene_ must already be set by SetData, because the atlas is read before any data check.
		spriteNecessaryMaterialIcon_.atlas = scene_.materialAtlas_;

		if(HasData())
		{
			ApplyView();
		}
	
		yield return 0;
	
		// 新規チェック
		if(HasData())
		{
			state_ = State.View;
		}
		else
		{
			// 解放
			SetGone();
		}
	}
	
	/// <summary>
	/// 解放
	/// </summary>
	public void SetGone()
	{
		state_ = State.Gone;
	}
	
	/// <summary>
	/// データのセット
	/// </summary>
	public void SetData(string _strMaterialName, string _strMaterialValue, Color _textColor, string _strMaterialIconName, CmpSmithyScene _scene)
	{
		// データのセット
		strMaterialName_ = _strMaterialName;
		strMaterialValue_ = _strMaterialValue;
		strMaterialIconName_ = _strMaterialIconName;
		textColor_ = _textColor;
		scene_ = _scene;
				
		// 表示設定
		gameObject.SetActive(true);
		state_ = State.Init;
	}
	
	/// <summary>
	/// 必要数のみのデータのアップデート
	/// </summary>
	public void UpdateValueData(string _strMaterialValue, Color _textColor)
	{
		// データのセット
		strMaterialValue_ = _strMaterialValue;
		textColor_ = _textColor;
		
		// Name and icon keep their SetData values. If this runs before SetData, they are still
		// null, so nothing is redrawn and the state is not changed.
		if(HasData())
		{
			ApplyView();
		}
	}
}
