/*
 * Shows a buff effect as a child object. Create builds a holder under the given parent, and Init
 * instantiates the prefab inside it, records its animator's starting state and hides it. Set
 * attaches buff data and hides the effect. Play shows the effect, and one frame later applies the
 * stored color and restarts that state from the beginning. Update hides it again once the state
 * has played through once. SetEffectColor only stores the color type, which takes effect on the
 * next Play.
 */
using UnityEngine;
using System.Collections;

using Battle;

//-----------------------------------
// 永続効果を再生する
//-----------------------------------
public class CmpDurationBuff : MonoBehaviour 
{
	private GameObject				effectObject_;			// 再生するエフェクトのインスタンス
	private Animator				animator_;				// 再生するエフェクトのAnimator
	private int						stateNameHash_;			// 再生するエフェクトのステートハッシュ名
	private Buff					buff_;					// バフデータ
	private EffectColor.ColorType	colorType_;				// バフ属性
	private bool					isActive_;				// 再生中か

	/// <summary>
	/// A buff is destroyed here only if this component still holds it; Delete and Set drop or
	/// replace the reference without calling Destroy on it.
	/// </summary>
	void OnDestroy()
	{
		effectObject_ = null;
		animator_ = null;
		if (buff_ != null)
		{
			buff_.Destroy();
			buff_ = null;
		}
	}
	void Awake()
	{
		isActive_ = false;
	}
	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
		if (!isActive_)
		{
			return;
		}

		// アニメーションを再生
		if (animator_ != null)
		{
			// 終了チェック
			AnimatorStateInfo stateInfo = animator_.GetCurrentAnimatorStateInfo(0);
			// normalizedTime reaches 1.0 once the layer-0 state has played through once. The check
			// is skipped while isActive_ is false, which stays so until the delayed restart in
			// _Play sets it.
			if (1.0f <= stateInfo.normalizedTime)
			{
				// 終了
				if (effectObject_ != null)
				{
					effectObject_.SetActive(false);
				}
				isActive_ = false;
			}
		}
	}

	/// <summary>
	/// 生成
	/// </summary>
	public static CmpDurationBuff Create(GameObject _parent, GameObject _prefab)
	{
		GameObject obj = new GameObject();
		obj.name = "effect";
		obj.transform.parent = _parent.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		
		CmpDurationBuff cmp = obj.AddComponent<CmpDurationBuff>();
		cmp.Init(_prefab);
		
		return cmp;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(GameObject _prefab)
	{
		GameObject efObj = GameObject.Instantiate(_prefab) as GameObject;
		efObj.transform.parent = transform;
		efObj.transform.localPosition = Vector3.zero;
		effectObject_ = efObj;
		
		animator_ = efObj.GetComponent<Animator>();
		
		// ステートハッシュ名の取得
		AnimatorStateInfo stateInfo = animator_.GetCurrentAnimatorStateInfo(0);
		// Hash of the state the animator starts in, read before the instance is hidden, so _Play
		// can restart that same state at time 0.
		stateNameHash_ = stateInfo.shortNameHash;

		if (effectObject_ != null)
		{
			effectObject_.SetActive(false);
		}

		colorType_ = EffectColor.ColorType.Normal;
		isActive_ = false;
	}

	/// <summary>
	/// バフ情報設定
	/// </summary>
	public void Set(Buff _buff)
	{
		buff_ = _buff;
		isActive_ = false;
		
		if (effectObject_ != null)
		{
			effectObject_.SetActive(false);
		}
	}

	/// <summary>
	/// 再生
	/// </summary>
	public void Play()
	{
		if (effectObject_ != null)
		{
			// 1フレーム遅れて表示しないと表示が残ってしまう
			effectObject_.SetActive(true);
		}

		StartCoroutine(_Play());
	}
	private IEnumerator _Play()
	{
		// 1フレーム遅らせる
		yield return 0;
		
		// 属性でエフェクト色を変更する
		_SetEffectColor(UnitParam.ATTRIBUTE.ORANGE);
		animator_.Play(stateNameHash_, 0, 0f);
		
		isActive_ = true;
	}
	public void Stop()
	{
		if (effectObject_ != null)
		{
			effectObject_.SetActive(false);
		}
		
		isActive_ = false;
	}
	public void Delete()
	{
		Stop();
		isActive_ = false;

		buff_ = null;
	}

	/// <summary>
	/// 属性セット
	/// </summary>
	public void SetEffectColor(UnitParam.ATTRIBUTE _attribute)
	{
		colorType_ = EffectColor.GetColorType(_attribute);
	}

	private void _SetEffectColor(UnitParam.ATTRIBUTE _attribute)
	{
		string param = EffectColor.Param;
		EffectColor.ColorType type = colorType_;
		
		AnimatorControllerParameter[] param_array = animator_.parameters;
		// The color is written only when the controller declares a parameter with the
		// EffectColor.Param name; a controller with no parameters is left untouched.
		if (param_array.Length == 0)
		{
			TraceLogUtility.Log("Param = " + param_array.Length);
			return;
		}
		
		bool exist = false;
		for (int i = 0; i < param_array.Length; i++)
		{
			TraceLogUtility.Log("Param = " + param_array[i].name);
			if (param.Equals(param_array[i].name))
			{
				exist = true;
				break;
			}
		}
		
		if (exist)
		{
			animator_.SetInteger(param, (int)type);
		}
	}
}
