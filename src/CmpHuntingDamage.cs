/*
 * Shows a damage or heal value as a row of digit sprites that appear one at a time, then removes
 * itself. SetDamage splits the value into digits, stores the type that picks the sprite row, and
 * jitters the position. In CREATE, Update spawns one digit child per 0.05 s through MakeNum. In
 * WAIT, it destroys this object once every digit reports isEnd. Load preloads both prefabs and the
 * shared sprite sheet, and Awake fetches the digit prefab that each instance clones.
 */
using UnityEngine;

public class CmpHuntingDamage : MonoBehaviour
{
	public enum TYPE
	{
		Damage = 0,
		Heal,
		Weak,
		Resist,
		Critical,
	}

	private int damage_;
	private float multiply_;

	// ダメージの文字列が入る.
	string[] damageLabel_;
	int damageIndex_;

	private TYPE type_;

	CmpWarDamageNum[] numbers_;

	private float counter_;
	private  GameObject effectPrefab_;

	public static readonly RCATEGORY CategoryName = RCATEGORY.Hunting;
	// ダメージ表示の大元プレハブ.
	public static readonly string MyPrefabPath = "Prefabs/Hunting/Parts/HuntingDamage";
	// ダメージ表示の数値プレハブ.
	public static readonly string ChildrenPrefabPath = "Prefabs/Hunting/Parts/HuntDamageNum";


	public static readonly string NumSpritePath = "Image/Sprite/BattleParts/UI/font_matome";

	private Sprite[] numSpriteList_;

	// [種類][数値0-9]
	public static readonly int[][] NumIndexList =
	{
		new int[]{ 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 },
		new int[]{ 10, 11, 12, 13, 14, 15, 16, 17, 18, 19 },
		new int[]{ 20, 21, 22, 23, 24, 25, 26, 27, 28, 29 },
		new int[]{ 30, 31, 32, 33, 34, 35, 36, 37, 38, 39 },
		new int[]{ 40, 41, 42, 43, 44, 45, 46, 47, 48, 49 },
	};

	private enum STATE
	{
		DONE = 0,
		CREATE,
		WAIT,
	}

	/// <summary>
	/// Starts at DONE, which Update ignores, so nothing happens until SetDamage.
	/// </summary>
	private STATE state_;

	private static readonly float TEXT_WIDTH = 0.25f;

	public static GameObject Load()
	{
		GameObject obj = Singleton<ResourceLoader>.instance.LoadPrefab(CategoryName, MyPrefabPath);
		Singleton<ResourceLoader>.instance.LoadPrefab(CategoryName, ChildrenPrefabPath);
		Singleton<ResourceLoader>.instance.LoadSpriteAll(RCATEGORY.Hunting, NumSpritePath);
		return obj;
	}

	void OnDestroy()
	{
		if(this.damageLabel_ != null)
		{
			for(int i = 0; i < this.damageLabel_.Length; i++)
			{
				this.damageLabel_[i] = null;
			}
			this.damageLabel_ = null;
		}

		if(this.numbers_ != null)
		{
			for(int i = 0; i < this.numbers_.Length; i++)
			{
				this.numbers_[i] = null;
			}
			this.numbers_ = null;
		}

		this.effectPrefab_ = null;
	}

	void Awake()
	{
		this.effectPrefab_ = Singleton<ResourceLoader>.instance.LoadPrefab(CategoryName, ChildrenPrefabPath);
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update ()
	{
		switch(this.state_)
		{
		case STATE.CREATE:
			{
				this.counter_ += Time.deltaTime;
				// One digit per 0.05 s, so a four-digit value finishes spawning after about 0.2 s.
				if(0.05 < this.counter_)
				{
					this.counter_ = 0;
					MakeNum();
					if(this.damageIndex_ >= this.damageLabel_.Length)
					{
						this.state_ = STATE.WAIT;
					}
				}
			} break;
		case STATE.WAIT:
			{
				bool isEnd = true;

				// numbers_ is fully filled by now, because CREATE leaves only after damageIndex_
				// passes the last digit.
				foreach(CmpWarDamageNum num in numbers_)
				{
					isEnd &= num.isEnd();
				}
				if(isEnd)
				{
					GameObject.Destroy(this.gameObject);
				}
			} break;
		default: {
			} break;
		}
	}

	/// <summary>
	/// ダメージなどをセットアップ.
	/// </summary>
	/// <param name="_damage">ダメージ値</param>
	/// <param name="_mul">掛け算</param>
	/// <param name="_type">数値のスプライトの種類.</param>
	public void SetDamage(int _damage, float _mul, TYPE _type)
	{
		if(this.numSpriteList_ == null)
		{
			this.numSpriteList_ = Singleton<ResourceLoader>.instance.LoadSpriteAll(RCATEGORY.Hunting, NumSpritePath);

		}

		this.damage_ = _damage;
		this.damageIndex_ = 0;
		// The decimal string yields one entry per character: 305 becomes "3", "0", "5", and
		// numbers_ gets the same length.
		string label = "" + this.damage_;
		this.damageLabel_ = new string[label.Length];
		for(int i = 0; i < label.Length; i++)
		{
			this.damageLabel_[i] = label.Substring(i, 1);
		}

		this.numbers_ = new CmpWarDamageNum[this.damageLabel_.Length];

		type_ = _type;
		multiply_ = _mul * 1f;

		this.state_ = STATE.CREATE;
		this.counter_ = 0;

		CreatePosition();
	}

	private void CreatePosition()
	{
		Vector3 scrPos = this.transform.position;

		float posMaxX = 0.8f;

		if(this.type_ == TYPE.Heal)
		{
			posMaxX *= 0.24f;
		}

		// Uniform offsets: x within ±0.4 normally and ±0.096 for Heal, and y within ±0.3. The
		// offset is applied once, in world space.
		float posX = posMaxX / 2 - UnityEngine.Random.value * posMaxX;
		float posY = 0.3f - UnityEngine.Random.value * 0.6f;

		scrPos.x += posX;
		scrPos.y += posY;
		this.transform.position = scrPos;
	}

	private void MakeNum()
	{
		string number = this.damageLabel_[this.damageIndex_];
		int num = int.Parse(number);

		GameObject damageNumObj = (GameObject)Object.Instantiate(this.effectPrefab_,
		                                                         Vector3.zero,
		                                                         this.transform.localRotation);
		damageNumObj.transform.parent = this.transform;
		// Digits are scaled by multiply_ in x and y, and the spacing below grows with it.
		damageNumObj.transform.localScale = new Vector3(this.multiply_, this.multiply_, 1f);

		Sprite sprite = GetNumSprite(this.type_, num);
		SpriteRenderer renderer = damageNumObj.GetComponent<SpriteRenderer>();
		renderer.sprite = sprite;
		renderer.sortingLayerName = "SpriteUI";
		// Keeps types and digits in separate sort bands: Weak (2) with digit 7 gives 50*3+7 = 157.
		renderer.sortingOrder = 50 * ((int)this.type_+1) + num;

		Vector3 pos;
		pos = new Vector3();
		float width = TEXT_WIDTH * this.multiply_;
		// Centres the row on this object. With three digits and multiply_ 1 the width is 0.25, so
		// x is -0.25, 0 and 0.25.
		pos.x += this.damageIndex_ * width - width * (this.damageLabel_.Length-1) / 2;

		damageNumObj.transform.localPosition = pos;

		this.numbers_[this.damageIndex_] = damageNumObj.GetComponent<CmpWarDamageNum>();
		this.damageIndex_++;
	}

	/// <summary>
	/// 数値のスプライト（画像）を取得する.
	/// </summary>
	/// <param name="_type">基本TYPE</param>
	/// <param name="_num">数字.</param>
	private Sprite GetNumSprite(TYPE _type, int _num)
	{
		Sprite sprite = null;
		// Returns null when the sheet is not loaded or the type has no row. _num indexes the row
		// directly, so it must be 0 to 9.
		if(numSpriteList_ != null && (int)_type < NumIndexList.Length)
		{
			int[] typeArray = NumIndexList[(int)_type];
			sprite = numSpriteList_[typeArray[_num]];
		}

		return sprite;
	}
}
