/*
 * Shows a text-only required-material row with a bullet, name and amount, using the same state
 * machine. SetData stores the two strings and the color, activates the object and sets Init. The
 * next Update starts CreateItem once, which fills the labels if both strings are non-empty, waits
 * a frame and then stays in View or hides the row through SetGone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// CmpNecessaryMaterialItem クラス
/// </summary>
public class CmpNecessaryMaterialItem : MonoBehaviour
{
	public static readonly string PrefabPath = "Prefabs/Smithy/NecessaryMaterialItem";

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
	
	// 情報
	private string strMaterialName_;
	private string strMaterialValue_;
	/// <summary>
	/// The text is white until SetData passes a color.
	/// </summary>
	private Color textColor_ = Color.white;

	/// <summary>
	/// 開放
	/// </summary>
	void OnDestory()
	{
		labelHeader_ = null;
		labelNecessaryMaterialName_ = null;
		labelNecessaryMaterialValue_ = null;
		strMaterialName_ = null;
		strMaterialValue_ = null;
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
		switch(state_)
		{
		case State.Init:
			// Setting is assigned right after the start, so each SetData call leads to exactly one
			// CreateItem.
			StartCoroutine(CreateItem());
			
			state_ = State.Setting;
			
			break;
		
		// 解放
		case State.Gone:
			// Update runs only while the object is active, so the row stays Idle and hidden until
			// the next SetData.
			gameObject.SetActive(false);
			
			state_ = State.Idle;
			
			break;
		}
	}

	/// <summary>
	/// アイテム構成
	/// </summary>
	private void Init()
	{
		state_ = State.Idle;
	}

	/// <summary>
	/// アイテム構成
	/// </summary>
	private IEnumerator CreateItem()
	{
		// No atlas or scene is needed here; only the name and amount must be non-empty. An empty
		// amount skips the labels, and the row is hidden after the yield.
		if(!string.IsNullOrEmpty(strMaterialName_) && !string.IsNullOrEmpty(strMaterialValue_))
		{
			labelHeader_.text = "・";
			labelNecessaryMaterialName_.text = strMaterialName_;
			labelNecessaryMaterialValue_.text = strMaterialValue_;
			
			labelHeader_.color = textColor_;
			labelNecessaryMaterialName_.color = textColor_;
			labelNecessaryMaterialValue_.color = textColor_;
		}
	
		yield return 0;
	
		// 新規チェック
		if(!string.IsNullOrEmpty(strMaterialName_) && !string.IsNullOrEmpty(strMaterialValue_))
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
	public void SetData(string _strMaterialName, string _strMaterialValue, Color _textColor)
	{
		// データのセット
		strMaterialName_ = _strMaterialName;
		strMaterialValue_ = _strMaterialValue;
		textColor_ = _textColor;
		
		// 表示設定
		gameObject.SetActive(true);
		state_ = State.Init;
	}
}
