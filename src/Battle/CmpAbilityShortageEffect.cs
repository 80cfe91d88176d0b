/*
 * Shows short feedback when a skill cannot fire: a message label and a pulsing square sprite. Both
 * are built once in Awake and hidden by Start. StartEffect moves the sprite, picks one of the two
 * messages by Type, shows both objects and restarts a counter. Update advances that counter,
 * shrinks the sprite from it, and calls Cancel once it passes 180, which hides everything again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Battle{
	public class CmpAbilityShortageEffect : MonoBehaviour{
		#region 定義
		public enum Type{
			// MP不足か、CT中
			MP_COOLTIME,
			// 沈黙状態か、封印状態でスキルが発動できない
			SILENT_SEALED
		}
		#endregion

		#region パブリック
		/// <summary>
		/// Used as a rate, not a duration: the counter gains 180 * 0.8 = 144 per second and stops
		/// past 180, so the effect lasts 1.25 s at normal speed.
		/// </summary>
		public const float ANIM_TIME = 0.8f;										//アニメーション時間
		public static readonly string TEXT_MESSAGE = "MP不足、CT中のため発動できません";	//スキル発動できない時に出すメッセージ
		public static readonly string TEXT_MESSAGE2 = "沈黙状態、封印状態のため発動できません";	//スキル発動できない時に出すメッセージ

		public GameObject effectParentObject_;	// エフェクトの親オブジェクト
		public GameObject textPrefab_;	// テキストオブジェクトのPrefab

		#endregion

		#region プライベート
		private SpriteRenderer renderer_;
		private GameObject textObject_;	
		private UILabel label_;
		private bool isAnimation_;
		private float counter_;
		private float tempDeltaTime_;
		#endregion

		#region システム
		private void OnDestroy()
		{
			effectParentObject_ = null;
			textPrefab_ = null;
			renderer_ = null;
			textObject_ = null;
			label_ = null;
		}

		private void Awake()
		{
			// テキストObjectを作る
			if( textPrefab_ != null )
			{
				// The label starts with the MP/cooldown message, and StartEffect overwrites it on
				// every call.
				textObject_ = GameObject.Instantiate( textPrefab_ );
				label_ = textObject_.GetComponentInChildren<UILabel>();
				label_.text = TEXT_MESSAGE;
				textObject_.transform.parent = this.transform;
				textObject_.transform.localPosition = new Vector3(0, 0, 0);
				textObject_.transform.localScale = new Vector3(1, 1, 1);
			}

			// エフェクトSpriteを作る
			if( effectParentObject_ != null )
			{
				GameObject spriteObject = new GameObject();
				spriteObject.transform.parent = effectParentObject_.transform;

				renderer_ = spriteObject.AddComponent<SpriteRenderer>();
				Sprite sprite = Singleton< ResourceLoader >.instance.LoadSpriteAll( RCATEGORY.Hunting, "Image/Sprite/BattleParts/Map/square_option" )[10];
				renderer_.sprite = sprite ;
				renderer_.sortingLayerName = "SpriteUI";
				renderer_.sortingOrder = 30;
			}
		}
		private void Start()
		{
			Cancel();
		}

		// アニメーション
		private void Update(){
			// The frame step is refreshed only at normal time scale. At any other scale the last
			// stored step is reused, and it stays 0 if the game has not yet run at scale 1.
			if( Time.timeScale == 1.0f )
			{
				tempDeltaTime_ = Time.deltaTime;
			}
			if (isAnimation_){
				counter_ += 180f * ANIM_TIME * tempDeltaTime_;
				float linear = CommonUtility.MySin(CommonUtility.Ragian(counter_));
				if( renderer_ )
				{
					// 拡大率変更
					Vector3 scale = renderer_.transform.localScale;
					// Scale is 1 minus a tenth of the value, so 0 keeps full size and 1 gives 0.9.
					float mag = 1f - linear * 0.1f;
					scale.x = mag;
					scale.y = mag;
					renderer_.transform.localScale = scale;
				}

				//指定秒数たったらメッセージを非表示にする
				if (180f < counter_){	
					Cancel();
					isAnimation_ = false;
				}
			}
		}
		#endregion

		#region メソッド
		// 写す
		private void SetVisible( bool _visible ){
			if( textObject_ )
			{
				textObject_.SetActive( _visible );
			}
			if( renderer_ )
			{
				renderer_.gameObject.SetActive( _visible );
			}
		}

		// キャンセル
		public void Cancel(){
			isAnimation_ = false;

			//何を表示しない状態にする
			SetVisible( false );
		}

		// スタート
		public void StartEffect( Type _type, Vector3 _pos ){
			// 座標合わせ
			if( renderer_ )
			{
				// X、Y座標のみ変更
				Vector3 pos = renderer_.gameObject.transform.position;
				// Only X and Y follow the target, so the sprite's Z depth is unchanged. The text
				// object is not moved and stays at this component's local origin.
				pos.x = _pos.x;
				pos.y = _pos.y;
				renderer_.gameObject.transform.position = pos;
			}

			// 表示するメッセージを分ける（イメージとしてはMP足りない、CT中ならば初期設定のままでいい）
			if (label_)
			{
				label_.text = _type == Type.MP_COOLTIME ? TEXT_MESSAGE : TEXT_MESSAGE2;
			}
			
			//アニメーション
			SetVisible( true );

			//エフェクト起動
			isAnimation_ = true;
			// Resetting the counter makes a call during a running effect restart it at full
			// length.
			counter_ = 0f;
		}

		#endregion
	}
}
