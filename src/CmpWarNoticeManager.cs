/*
 * Shows full-screen war and hunt notice effects such as wave start, fever, win or lose, and
 * reports back when each one opens and ends. Load must finish before any notice is requested: it
 * opens a sprite bundle, instantiates one effect per prefab list entry under this object, and
 * closes the bundle again. RequestNotice only records a type; Update then plays that effect on the
 * next frame. The effect's close callback moves the state to Finish, and the finished delegate is
 * raised one frame after that.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Battle;
using UnityEngine;

public class CmpWarNoticeManager : MonoBehaviour
{
	public delegate void OnAnimationFinished(Type _type);

	public delegate void OnAnimationWait(Type _type);

	/// <summary>
	/// Drives Update. Begin plays the requested effect once, Anim waits for the effect's close
	/// callback, and Finish reports the end and returns to Idle.
	/// </summary>
	private enum State
	{
		Idle = 0,
		Begin = 1,
		Anim = 2,
		Finish = 3
	}

	public enum Type
	{
		Lose = 0,
		/// <summary>
		/// Gameover shares value 0 with Lose, so both select the same prefab and are reported back
		/// as Lose.
		/// </summary>
		Gameover = Lose,
		Escape = 1,
		Timeup = 2,
		Clear = 3,
		Win = 4,
		Start = 5,
		Fever = 6,
		Complete = 7,
		Floor = 8
	}

	public static readonly string PrefabPath = "Prefabs/Hunting/Parts/";

	/// <summary>
	/// Entries are loaded from PrefabPath, so Lose resolves to
	/// "Prefabs/Hunting/Parts/NoticeEffect_Lose".
	/// </summary>
	public static readonly Dictionary<Type, string> PrefabList = new Dictionary<Type, string>
	{
		{
			Type.Lose,
			"NoticeEffect_Lose"
		},
		{
			Type.Escape,
			"NoticeEffect_Escape"
		},
		{
			Type.Timeup,
			"NoticeEffect_Timeup"
		},
		{
			Type.Clear,
			"NoticeEffect_Clear"
		},
		{
			Type.Win,
			"NoticeEffect_Win"
		}
	};

	public static readonly string WarPrefabPath = "Prefabs/War/";

	public static readonly Dictionary<Type, string> WarPrefabList = new Dictionary<Type, string>
	{
		{
			Type.Start,
			"NoticeEffect_Wave"
		},
		{
			Type.Fever,
			"NoticeEffect_Fever"
		}
	};

	/// <summary>
	/// Filled by Load with one instantiated effect per key of PrefabList and WarPrefabList. Update
	/// indexes it directly, so a type with no entry cannot be played.
	/// </summary>
	private Dictionary<Type, CmpNoticeEffectBase> noticeItemList_;

	private CmpNoticeEffectBase currentNoticeItem_;

	private SpriteAsset spriteAsset_;

	private Type requestType_;

	private State state_;

	/// <summary>
	/// Holds the zero-based round shown by the Start and Floor effects, set by RequestRoundStart.
	/// </summary>
	private int roundNum_;

	public OnAnimationWait noticeWaitDelegate_;

	public OnAnimationFinished animationDelegate_;

	private void OnDestroy()
	{
		if (noticeItemList_ != null)
		{
			noticeItemList_.Clear();
			noticeItemList_ = null;
		}
		currentNoticeItem_ = null;
		if (spriteAsset_ != null)
		{
			spriteAsset_.CloseBundle();
			spriteAsset_ = null;
		}
		noticeWaitDelegate_ = null;
		animationDelegate_ = null;
	}

	private void Start()
	{
	}

	public IEnumerator Load()
	{
		// Waits one frame before the bundle request starts.
		yield return 0;
		bool res = false;
		SpriteAsset.Load(SpriteAsset.BUNDLE.hunt_notice_effect, delegate(SpriteAsset _data)
		{
			if (_data.isSuccess())
			{
				spriteAsset_ = _data;
			}
			TraceLogUtility.Log("Hunt_notice_effect : " + _data.isSuccess());
			res = true;
		});
		// SpriteAsset.Load reports through a callback, so polling res each frame turns it into a
		// wait inside this coroutine. res is set even on failure, in which case spriteAsset_ stays
		// null.
		while (!res)
		{
			yield return 0;
		}
		noticeItemList_ = new Dictionary<Type, CmpNoticeEffectBase>();
		yield return StartCoroutine(_LoadEffectItem(PrefabList, PrefabPath));
		yield return StartCoroutine(_LoadEffectItem(WarPrefabList, WarPrefabPath));
		yield return 0;
		// By this point every effect has run LoadWar with the bundle, so the bundle is closed.
		if (spriteAsset_ != null)
		{
			spriteAsset_.CloseBundle();
			spriteAsset_ = null;
		}
	}

	/// <summary>
	/// Runs the entries one at a time. Each prefab must arrive, be instantiated as a child at local
	/// zero, and finish its own LoadWar before it is stored under its type.
	/// </summary>
	public IEnumerator _LoadEffectItem(Dictionary<Type, string> _list, string _path)
	{
		foreach (KeyValuePair<Type, string> item in _list)
		{
			Type type = item.Key;
			string prefabName = item.Value;
			GameObject prefab = null;
			Singleton<ResourceLoader>.instance.LoadPrefab(_path + prefabName, delegate(GameObject _prefab)
			{
				prefab = _prefab;
				if (_prefab == null)
				{
					TraceLogUtility.ErrorLog("CmpWaveNotice#Load " + _path + prefabName + " Not Found!");
				}
			});
			yield return 0;
			while (prefab == null)
			{
				yield return 0;
			}
			GameObject noticeObj = UnityEngine.Object.Instantiate(prefab);
			noticeObj.transform.parent = base.transform;
			noticeObj.transform.localPosition = Vector3.zero;
			CmpNoticeEffectBase cmpNotice = noticeObj.GetComponent<CmpNoticeEffectBase>();
			yield return 0;
			yield return StartCoroutine(cmpNotice.LoadWar(spriteAsset_));
			noticeItemList_[type] = cmpNotice;
		}
	}

	private void Update()
	{
		switch (state_)
		{
		case State.Begin:
			// The delegates are reassigned on every play, so the effect's callbacks always reach
			// this manager.
			currentNoticeItem_ = noticeItemList_[requestType_];
			currentNoticeItem_.openDelegate_ = OnNoticeOpen;
			currentNoticeItem_.closeDelegate_ = OnNoticeFinish;
			// Start and Floor effects are cast to CmpWarNoticeStart so they can also receive the
			// round number. Every other type plays through the base class with its mapped
			// NoticeEffectType.
			if (requestType_ == Type.Start)
			{
				((CmpWarNoticeStart)currentNoticeItem_).Play(NoticeEffectType.Start, roundNum_);
			}
			else if (requestType_ == Type.Floor)
			{
				((CmpWarNoticeStart)currentNoticeItem_).Play(NoticeEffectType.Floor, roundNum_);
			}
			else
			{
				currentNoticeItem_.Play(GetNoticeEffectType(requestType_));
			}
			state_ = State.Anim;
			break;
		// OnFinished moves the state to Idle, so this case runs only once per notice.
		case State.Finish:
			OnFinished();
			currentNoticeItem_ = null;
			break;
		case State.Idle:
		case State.Anim:
			break;
		}
	}

	public void RequestNoticeClose()
	{
		if (currentNoticeItem_ != null)
		{
			currentNoticeItem_.Close();
		}
	}

	private void OnFinished()
	{
		state_ = State.Idle;
		StartCoroutine(_OnFinished());
	}

	/// <summary>
	/// Fires one frame after the finish. It reads requestType_ at that moment, not at the moment
	/// the effect closed.
	/// </summary>
	private IEnumerator _OnFinished()
	{
		yield return 0;
		if (animationDelegate_ != null)
		{
			animationDelegate_(requestType_);
		}
	}

	public void RequestRoundStart(int _round)
	{
		// Converts a one-based round to zero-based, so round 3 is stored as 2.
		roundNum_ = _round - 1;
		RequestNotice(Type.Start);
	}

	/// <summary>
	/// Only records the request. Playback starts in the next Update, and a second call before then
	/// replaces the type.
	/// </summary>
	public void RequestNotice(Type _type)
	{
		requestType_ = _type;
		state_ = State.Begin;
	}

	public void OnNoticeOpen(CmpNoticeEffectBase _notice)
	{
		if (!(_notice == null))
		{
			// Only Escape, Clear and Win raise the wait delegate when they open. Other effects
			// open silently.
			switch (_notice.noticeEffectType_)
			{
			case NoticeEffectType.Escape:
			case NoticeEffectType.Clear:
			case NoticeEffectType.Win:
				if (noticeWaitDelegate_ != null)
				{
					noticeWaitDelegate_(GetType(_notice.noticeEffectType_));
				}
				break;
			}
		}
	}

	public void OnNoticeFinish(CmpNoticeEffectBase _notice)
	{
		if (!(_notice == null))
		{
			state_ = State.Finish;
		}
	}

	/// <summary>
	/// Fever and Complete have no case here, so they map to None.
	/// </summary>
	public static NoticeEffectType GetNoticeEffectType(Type _type)
	{
		NoticeEffectType result = NoticeEffectType.None;
		switch (_type)
		{
		case Type.Lose:
			result = NoticeEffectType.Lose;
			break;
		case Type.Escape:
			result = NoticeEffectType.Escape;
			break;
		case Type.Timeup:
			result = NoticeEffectType.Timeup;
			break;
		case Type.Clear:
			result = NoticeEffectType.Clear;
			break;
		case Type.Win:
			result = NoticeEffectType.Win;
			break;
		case Type.Start:
			result = NoticeEffectType.Start;
			break;
		case Type.Floor:
			result = NoticeEffectType.Floor;
			break;
		}
		return result;
	}

	/// <summary>
	/// Any effect type without a case, including None, falls back to Start.
	/// </summary>
	public static Type GetType(NoticeEffectType _effectType)
	{
		Type result = Type.Start;
		switch (_effectType)
		{
		case NoticeEffectType.Lose:
			result = Type.Lose;
			break;
		case NoticeEffectType.Escape:
			result = Type.Escape;
			break;
		case NoticeEffectType.Timeup:
			result = Type.Timeup;
			break;
		case NoticeEffectType.Clear:
			result = Type.Clear;
			break;
		case NoticeEffectType.Win:
			result = Type.Win;
			break;
		case NoticeEffectType.Start:
			result = Type.Start;
			break;
		case NoticeEffectType.Floor:
			result = Type.Floor;
			break;
		}
		return result;
	}
}
