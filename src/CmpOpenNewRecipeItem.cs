using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// CmpOpenNewRecipeItem クラス
/// </summary>
public class CmpOpenNewRecipeItem : MonoBehaviour
{
	public static readonly string PrefabPath = "Prefabs/Smithy/OpenNewRecipeItem";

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
	public UILabel labelName_;
	public UISprite spriteEquipIcon_;
	public CmpSmithyScene scene_;
	
	// 情報
	private MasterFitmentData fitmentData_;

	/// <summary>
	/// 開放
	/// </summary>
	void OnDestory()
	{
		labelName_ = null;
		spriteEquipIcon_ = null;
		fitmentData_ = null;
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
		switch(state_)
		{
		case State.Init:
			StartCoroutine(CreateItem());
			
			state_ = State.Setting;
			
			break;
		// 解放
		case State.Gone:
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
		// This runs even when fitmentData_ is null, so SetData must always pass a scene.
		spriteEquipIcon_.atlas = scene_.materialAtlas_;

		// With null data, the label and icon keep whatever they showed before, and the item hides
		// itself after one frame.
		if(fitmentData_ != null)
		{
			labelName_.text = fitmentData_.name_;
			// The icon object is only activated here, when there is data to show.
			spriteEquipIcon_.gameObject.SetActive(true);
			spriteEquipIcon_.spriteName = fitmentData_.imgName_;
		}
	
		yield return 0;
	
		// 新規チェック
		if(fitmentData_ != null)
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
	public void SetData(MasterFitmentData _fitmentData, CmpSmithyScene _scene)
	{
		// データのセット
		fitmentData_ = _fitmentData;
		scene_ = _scene;
				
		// 表示設定
		gameObject.SetActive(true);
		state_ = State.Init;
	}
}
