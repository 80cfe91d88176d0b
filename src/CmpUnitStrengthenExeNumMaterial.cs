/*
 * Holds the plus/minus counter for how many of the selected material or fitment to use. SetData
 * shows an item and resets the count to 0. Each tap or held press goes through SetNumSelect, which
 * clamps the count to the item's stock, toggles the plus and minus buttons, and pushes cost and
 * exp to the scene script found in Start. Holding a button repeats the step from Update until the
 * button is released or a bound is reached.
 */
using UnityEngine;

public class CmpUnitStrengthenExeNumMaterial : MonoBehaviour {
	public UILabel materialName_;
	public UISprite materialIcon_;
	public UILabel materialMax_;
	public UILabel materialNum_;
	
	private int numSelect_;

	private AllInOneMaterialData materialData_;
	private AllInOneFitmentData fitmentData_;
	
	private GameObject plus_;
	private GameObject minus_;
	
	private bool longTap_;
	private GameObject tapObject_;
	
	private CmpUnitStrengthenExeMaterialSceneMain cmpMain_;
	
	private TimeKeeper timer_ = new TimeKeeper();
	//================================================================
	// Use this for initialization
	//================================================================
	
	
	void Start ()
	{
		numSelect_ = 0;
		longTap_ = false;
		
		plus_ = transform.FindChild("Plus").gameObject;
		minus_ = transform.FindChild("Minus").gameObject;
		
		// SetData calls cmpMain_, so Start must have found the scene script at this path before an
		// item is set.
		cmpMain_ = GameObject.Find("RootObject/Script").GetComponent<CmpUnitStrengthenExeMaterialSceneMain>();
	}

	
	void Update ()
	{
		if (longTap_)
		{
			LongTap(tapObject_);
		}
	}


	public void OnDestroy()
	{
		if (materialIcon_ != null)
		{
			materialIcon_.atlas = null;
		}
	}
	
	
	public void SetData(AllInOneMaterialData _data, UIAtlas _atlas)
	{
		materialName_.text = _data.master_.name_;
		materialMax_.text = _data.volume_.ToString();
		
		if (_atlas != null)
		{
			materialIcon_.atlas = _atlas;
		}
		
		materialIcon_.spriteName = _data.master_.iconName_;
		
		materialData_ = _data;
		
		SetData();
		
		cmpMain_.SetExp(materialData_, 0);
	}


	public void SetData(AllInOneFitmentData _data, UIAtlas _atlas)
	{
		materialName_.text = _data.master_.name_;
		materialMax_.text = _data.volume_.ToString();
		
		if (_atlas != null)
		{
			materialIcon_.atlas = _atlas;
		}
		
		materialIcon_.spriteName = _data.master_.imgName_;
		
		fitmentData_ = _data;
		
		SetData();
		
		cmpMain_.SetExp(fitmentData_, 0);
	}

	
	/// <summary>
	/// Every item starts at 0 selected, with minus hidden and the strengthen button grayed.
	/// SetNumSelect(0) pushes zero cost and zero added exp.
	/// </summary>
	void SetData()
	{
		materialNum_.text = numSelect_.ToString();
		numSelect_ = 0;
		
		longTap_ = false;
		
		SetNumSelect(0);
		
		plus_.SetActive(true);
		minus_.SetActive(false);
		
		//警告の為、一旦ボタンを無効に
		cmpMain_.ChangeColliderButton(false);
	}

	
	/// <summary>
	/// At the stock maximum only a lower value is accepted, and at 0 only a higher one. Between the
	/// bounds, reaching the maximum hides plus, and reaching 0 hides minus and grays the button;
	/// either bound stops a held press. Example: stock 3 and count 2, then plus gives 3 and hides
	/// plus. With stock 0 the first branch matches and nothing changes.
	/// </summary>
	void SetNumSelect(int _nextNum)
	{
		int max = 0;
		if (materialData_ != null)
		{
			max = materialData_.volume_;
		}
		else if (fitmentData_ != null)
		{
			max = fitmentData_.volume_;
		}
		
		#region 整理
		if (numSelect_ == max)
		{
			if (numSelect_ > _nextNum)
			{
				plus_.SetActive(true);
				numSelect_ = _nextNum;
			}
		}
		else if (numSelect_ == 0)
		{
			if (numSelect_ < _nextNum)
			{
				minus_.SetActive(true);
				numSelect_ = _nextNum;
				
				cmpMain_.ChangeColliderButton(true);
			}
		}
		else
		{
			if (_nextNum >= max)
			{
				numSelect_ = max;
				longTap_ = false;
				plus_.SetActive(false);
			}
			else if (_nextNum <= 0)
			{
				numSelect_ = 0;
				longTap_ = false;
				minus_.SetActive(false);
				cmpMain_.ChangeColliderButton(false);
			}
			else
			{
				numSelect_ = _nextNum;
			}
		}
		#endregion
		
		materialNum_.text = numSelect_.ToString();
		
		if (materialData_ != null)
		{
			cmpMain_.SetCost(numSelect_, CmpUnitStrengthenExeSceneMain.GetMaterialCost(materialData_));
			cmpMain_.SetExp(materialData_, numSelect_);
		}
		else if (fitmentData_ != null)
		{
			cmpMain_.SetCost(numSelect_, CmpUnitStrengthenExeSceneMain.GetFitmentCost(fitmentData_));
			cmpMain_.SetExp(fitmentData_, numSelect_);
		}
	}


	#region  ボタンタップ
	/// <summary>
	/// The button is told apart only by its GameObject name: "Plus" adds one, and any other name
	/// subtracts one.
	/// </summary>
	public void TapButton(GameObject _obj)
	{
		//ボタンタップ音--------
		Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.SELECT), 1.0f);
		
		if (_obj.name == "Plus")
		{
			SetNumSelect(numSelect_ + 1);
		}
		else
		{
			SetNumSelect(numSelect_ - 1);
		}
		
		tapObject_ = _obj;

		longTap_ = true;
		timer_.SetTime();
	}


	/// <summary>
	/// Update calls this every frame while longTap_ is set. Whenever the 0.5-second check on
	/// timer_, started in TapButton, passes, the count steps again toward the held button.
	/// </summary>
	public void LongTap(GameObject _obj)
	{
		if(timer_.CheckPassageSeconds(0.5))
		{
			if (_obj.name == "Plus")
			{
				SetNumSelect(numSelect_ + 1);
			}
			else
			{
				SetNumSelect(numSelect_ - 1);
			}
		}
	}
	
	
	public void ReleaseButton()
	{
		longTap_ = false;
	}
	#endregion
	
	
	#region  ゲッター
	public int numSelect
	{
		get	{ return numSelect_; }
	}
	#endregion
}
