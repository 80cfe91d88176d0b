/*
 * Shows one selectable equipment entry in a create-equipment list. SetData stores the fitment
 * data, list position and the recipe and material flags, and then starts the same Init,
 * CreateItem, View or Gone cycle. Update also keeps the selection frame's visibility in step with
 * isSelect_. A click reports the data and position through clickDelegate_, and SetSelect only
 * changes the flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// CmpSelectCreateEquipItem クラス
/// </summary>
public class CmpSelectCreateEquipItem : MonoBehaviour
{
	public static readonly string PrefabPath = "Prefabs/Smithy/SelectCreateEquipItem";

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
	public UILabel labelEquipName_;
	public GameObject frameSelect_;
	
	// 情報
	private int position_;
	public MasterFitmentData fitmentData_;
	private bool isSelect_;
	/// <summary>
	/// This flag decides between showing the real name and the unknown-name text.
	/// </summary>
	private bool isOpenRecipe_; // 新規レシピではないか
	private bool enoughMaterial_;

	/// <summary>
	/// OnClick 通知デリゲート
	/// <summary>
	public delegate void OnItemClickDelegate(MasterFitmentData _fitmentData, int _position);
	/// <summary>
	/// OnItemClick invokes this callback with fitmentData_ and position_.
	/// </summary>
	public OnItemClickDelegate clickDelegate_;

	/// <summary>
	/// 開放
	/// </summary>
	void OnDestory()
	{
		labelEquipName_ = null;
		frameSelect_ = null;
		fitmentData_ = null;
		clickDelegate_ = null;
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
		
		// This check runs every frame in every state, including Idle, so frameSelect_ must be
		// assigned. SetActive is called only when the frame differs from isSelect_.
		if(isSelect_ && !frameSelect_.activeSelf)
		{
			frameSelect_.SetActive(true);
		}
		else if(!isSelect_ && frameSelect_.activeSelf)
		{
			frameSelect_.SetActive(false);
		}
	}

	/// <summary>
	/// アイテム構成
	/// </summary>
	private void Init()
	{
		state_ = State.Idle;
		isSelect_ = false;
	}

	/// <summary>
	/// アイテム構成
	/// </summary>
	private IEnumerator CreateItem()
	{
		if(fitmentData_ != null)
		{
			// The unknown-name text is shown first and replaced with the real name only when the
			// recipe is open.
			labelEquipName_.text = SmithyData.Statics.EQUIP_NAME_UNKNOWN;
			
			// レシピ取得済みの場合
			if(isOpenRecipe_)
			{
				labelEquipName_.text = fitmentData_.name_;
			}
			
			// レシピ取得済み(素材不足含む)
			if(isOpenRecipe_)
			{
				// The name is white only when the recipe is open and there is enough material. An
				// open recipe without enough material, or any closed recipe, is shown in gray.
				if(!enoughMaterial_)
				{
					labelEquipName_.color = Color.gray;
				}
				else
				{
					labelEquipName_.color = Color.white;
				}
			}
			// レシピ未取得
			else
			{
				labelEquipName_.color = Color.gray;
			}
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
	public void SetData(MasterFitmentData _fitmentData, int _position, bool _enoughMaterial, bool _isOpenRecipe)
	{
		// データのセット
		fitmentData_ = _fitmentData;
		position_ = _position;
		enoughMaterial_ = _enoughMaterial;
		isOpenRecipe_ = _isOpenRecipe;
				
		// 表示設定
		gameObject.SetActive(true);
		state_ = State.Init;
	}
	
	public void OnItemClick()
	{
		// Clicking the entry that is already selected does nothing, and a missing callback is
		// ignored.
		if(!isSelect_ && clickDelegate_ != null)
		{
			clickDelegate_(fitmentData_, position_);
		}
	}

	public void SetSelect(bool _isSelect)
	{
		// This only sets the flag. The frame visibility follows on the next Update.
		isSelect_ = _isSelect;
	}
}
