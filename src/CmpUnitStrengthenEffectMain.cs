/*
 * Plays a gathering effect around a central sphere. SetData builds five child sprites under
 * centerBall_, StartEffect shows the centre and starts them, and Update advances each child every
 * frame. Each child starts at a random scale and position, slides to the centre over a random
 * duration, then restarts itself, so the effect loops for as long as the object exists.
 */
using UnityEngine;

public class CmpUnitStrengthenEffectMain : MonoBehaviour
{
	#region Constant
	/// <summary>プレハブのパスである.</summary>
	public static readonly string Prefab = "Prefabs/UnitCustom/StrengthenEffect";
	#endregion Constant
	
	#region Variable
	/// <summary>中心球体.</summary>
	public SpriteRenderer centerBall_ = null;
	/// <summary>演出中.</summary>
	private bool production_ = false;
	/// <summary>デフォルトの当たり判定用スプライト</summary>
	private Sprite defaultSprite_ = null;
	/// <summary>
	/// Created by SetData and null until then; Update and StartEffect both check for that.
	/// </summary>
	private EffectItem[] effectItems_ = null;
	#endregion Variable
	
	#region Function
	
	/// <summary>開始時.</summary>
	void Start()
	{
	}
	
	/// <summary>デストロイ時.</summary>
	private void OnDestroy ()
	{
		if(effectItems_ != null)
		{
			for(int i = 0; i < effectItems_.Length; i++)
			{
				effectItems_[i] = null;
			}
			effectItems_ = null;
		}
	}
	
	/// <summary>アプデ.</summary>
	void Update()
	{
		if(production_ && effectItems_ != null)
		{
			for(int i = 0; i < effectItems_.Length; i++)
			{
				effectItems_[i].Update();
			}
		}
	}
	
	/// <summary>
	/// エフェクト用球体データの設定.
	/// </summary>
	/// <param name="_sprite">エフェクト用球体</param>
	public void SetData(Sprite _sprite)
	{
		defaultSprite_ = _sprite;

		// Number of spheres created for the effect.
		int _num = 5;

		// 中央のボールを初期化.
		centerBall_.sprite = defaultSprite_;
		centerBall_.gameObject.SetActive(false);

		// エフェクト用の球体を用意する.
		effectItems_ = new EffectItem[_num];
		for(int i = 0; i < _num; i++)
		{
			GameObject _obj = new GameObject();
			// Parented to the centre ball, so they share its visibility and their local positions
			// are measured from its centre.
			_obj.transform.parent = centerBall_.transform;
			_obj.transform.localPosition = Vector3.zero;
			SpriteRenderer _renderer = _obj.AddComponent<SpriteRenderer>();
			effectItems_[i] = new EffectItem(_renderer, defaultSprite_);
		}
	}

	/// <summary>演出開始処理.</summary>
	public void StartEffect()
	{
		// Guard so a second call does not restart spheres that are already moving.
		if(!production_)
		{
			centerBall_.gameObject.SetActive(true);

			// エフェクト開始.
			if (effectItems_ != null)
			{
				for(int i = 0; i < effectItems_.Length; i++)
				{
					effectItems_[i].StartProduction();
				}
			}

			production_ = true;
		}
	}

	/// <summary>
	/// エフェクトを出す球のクラス.
	/// </summary>
	public class EffectItem
	{
		/// <summary>描画コンポーネント.</summary>
		private SpriteRenderer renderer_ = null;
		/// <summary>演出中.</summary>
		private bool production_ = false;
		/// <summary>開始座標.</summary>
		private Vector3 startPos_ = Vector3.zero;
		/// <summary>タイマー.</summary>
		private float time_ = 0f;
		/// <summary>秒数.</summary>
		private float second_ = 0f;

		/// <summary>コンストラクタ.</summary>
		/// <param name="_renderer">描画コンポーネント.</param>
		/// <param name="_sprite">描画するスプライト.</param>
		public EffectItem(SpriteRenderer _renderer, Sprite _sprite)
		{
			renderer_ = _renderer;
			renderer_.sprite = _sprite;
			renderer_.gameObject.SetActive(false);
		}

		/// <summary>演出開始.</summary>
		public void StartProduction()
		{
			renderer_.gameObject.SetActive(true);

			//スケール
			float _scale = UnityEngine.Random.Range(0.5f, 0.1f);
			renderer_.transform.localScale = new Vector3(_scale, _scale, _scale);

			// 中心点座標
			float _posX = UnityEngine.Random.Range(0, 4f);
			float _posY = UnityEngine.Random.Range(0, 4f);
			// Random start inside a four-unit square centred on the ball; for example, draws of
			// 3.2 and 0.5 give (1.2, -1.5).
			renderer_.transform.localPosition = new Vector3(_posX- 2f, _posY - 2f,0f);

			// 開始点の設定.
			startPos_ = renderer_.transform.localPosition;

			time_ = 0f;
			// Travel time to the centre, in seconds.
			second_ = UnityEngine.Random.Range(1f, 3f);

			// 演出開始.
			production_ = true;
		}

		/// <summary>更新処理.</summary>
		public void Update()
		{
			if(production_)
			{
				time_ += Time.deltaTime;

				// time_ / second_ runs from 0 to 1, moving the sphere in a straight line from
				// startPos_ to the centre. Halfway through a 2-second run, a sphere that started
				// at (1.2, -1.5) is at (0.6, -0.75).
				float _posX = Mathf.Lerp(startPos_.x, 0f, (float)time_ / second_);
				float _posY = Mathf.Lerp(startPos_.y, 0f, (float)time_ / second_);

				renderer_.transform.localPosition = new Vector3(_posX, _posY, 0f);

				if (time_ >= second_)
				{
					// 演出終わり.
					production_ = false;
					// Restarting at once with new random values keeps the effect looping.
					StartProduction();

				}
			}
		}
	}
	#endregion Function
	
}
