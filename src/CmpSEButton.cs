/*
 * Plays a button sound effect on an NGUI click, or when a toggle turns on, with the sound name
 * looked up from seType_. Awake caches a UIButton and a UIToggle found on the same object. Start
 * then hooks OnClickSE to clicks and OnToggleSE to toggle changes, passing the toggle as the
 * argument. The static Load coroutine fetches a sound asset if needed, reads the named sound and
 * registers its clip with ResourceLoader under the given category.
 */
using UnityEngine; // need for MonoBehaviour
using System.Collections; // need for Coroutines
using System.Collections.Generic;

/// <summary>
/// Companion - SE再生ボタンスクリプト
/// </summary>
public class CmpSEButton : MonoBehaviour
{
	/// <summary> SEの種類 </summary>
	private static Dictionary<ButtonSeType, string> ButtonSeList = new Dictionary<ButtonSeType, string> 
	{ 
		{ ButtonSeType.SELECT, "se001" },
		{ ButtonSeType.TITLE,  "se002" },
		{ ButtonSeType.CLOSE,  "se003" }
	};

	/// <summary>
	/// NONE silences both handlers; it has no entry in ButtonSeList.
	/// </summary>
	public ButtonSeType seType_ = ButtonSeType.NONE;

	private UIButton uiButton_ = null;
	private UIToggle uiToggle_ = null;

	/// <summary>
	/// リソース読み込み.
	/// </summary>
	public static IEnumerator Load(MonoBehaviour _component, SoundAsset _asset, RCATEGORY _category, string _seName)
	{
		// 1フレーム待つ.
		yield return 0;
		if (_component != null)
		{
			// ----------------.
			// サウンドアセット読み込み.
			SoundAsset seAsset = null;
			// With no asset given, one is loaded here and cleared at the end. An asset passed in
			// is left for the caller.
			if (_asset == null)
			{
				bool seRet = false;
				SoundAsset.Load(SoundType.SE, _seName, (SoundAsset _data) => {
					if (_data.isSuccess())
					{
						seAsset = _data;
					}
					seRet = true;
					TraceLogUtility.Log("SEButton SE Load OK! <" + _seName + ">");
				} );
				// 読み込み完了待ち.
				while (!seRet)
				{
					yield return 0;
				}
			}
			else
			{
				seAsset = _asset;
			}

			// A failed load ends the coroutine without registering anything.
			if (seAsset == null)
			{
				yield break;
			}

			// サウンドデータ読み込み.
			yield return _component.StartCoroutine(seAsset.ReadSound(_seName));
			AudioClip seClip = seAsset.GetAudioClip(_seName);
			if (seClip != null)
			{
				// サウンドアセットへセット.
				ResourceLoader.instance.AddAudioClip(_category, _seName, seClip);
			}

			// サウンドアセットのアンロード
			if (_asset == null && seAsset != null)
			{
				seAsset.Clear();
			}
		}
	}

	/// <summary>
	/// SE名取得.
	/// </summary>
	public static string GetSeName(ButtonSeType _type)
	{
		// An unknown type logs an error and yields an empty sound name.
		if (ButtonSeList.ContainsKey(_type))
		{
			return ButtonSeList[_type];
		}

		Debug.LogError("CmpSEButton#GetSeName " + _type);
		return string.Empty;
	}

	/// <summary>
	/// 破棄された時.
	/// </summary>
	private void OnDestroy()
	{
		uiButton_ = null;
		uiToggle_ = null;
	}

	/// <summary>
	/// Awake
	/// </summary>
	private void Awake()
	{
		if (!uiButton_)
		{
			uiButton_ = GetComponent<UIButton>();
		}

		if (!uiToggle_)
		{
			uiToggle_ = GetComponent<UIToggle>();
		}
	}

	/// <summary>
	/// 初期化メソッド.
	/// </summary>
	private void Start()
	{
		if (uiButton_)
		{
			EventDelegate.Add(uiButton_.onClick, OnClickSE);
		}

		if (uiToggle_)
		{
			// The delegate is bound by method name, and its first parameter is set to the toggle,
			// which fills OnToggleSE's _obj argument.
			EventDelegate eventDelegate = new EventDelegate(this, "OnToggleSE");
			EventDelegate.Parameter parameter = eventDelegate.parameters[0];
			parameter.obj = uiToggle_;
			uiToggle_.onChange.Add(eventDelegate);
		}
	}

	/// <summary>
	/// ボタンをクリックしたとき.
	/// </summary>
	public void OnClickSE()
	{
		// 鳴らさない.
		if (seType_ == ButtonSeType.NONE)
		{
			return;
		}

		// SE再生する.
		SoundManager.instance.Play(SoundType.SE, GetSeName(seType_), 1.0f);
	}

	/// <summary>
	/// トグルボタンが更新されたとき.
	/// </summary>
	public void OnToggleSE(UnityEngine.Object _obj)
	{
		// 鳴らさない.
		if (seType_ == ButtonSeType.NONE)
		{
			return;
		}

		if (_obj is UIToggle)
		{
			UIToggle toggle = _obj as UIToggle;
			// Only a change to on plays the sound, so the toggle turning off makes no sound.
			if (toggle.value)
			{
				// SE再生する.
				SoundManager.instance.Play(SoundType.SE, GetSeName(seType_), 1.0f);
			}
		}
	}
}
