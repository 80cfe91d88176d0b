/*
 * Shared base for notice effects: it loads the sprite bundle, caches a text sprite array, and runs
 * a per-frame state machine that subclasses fill in through the underscore-prefixed overrides.
 * Play sets Begin, subclasses move through Open, View and Close in _Update and then set Finish.
 * Update then fires closeDelegate_, calls _Finish and returns to Idle. counter_ is reset by Play
 * and used by subclasses for timing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Battle;

public abstract class CmpNoticeEffectBase : MonoBehaviour
{
    public static readonly string TextSpriteName = "hunt_moji";

	/// <summary>
	/// Sprite names looked up in the TextSpriteName sheet. Load stores the sprites in this order,
	/// and any entry missing from the sheet stays null.
	/// </summary>
	protected static readonly string[] TextTable = {
		"hunt_moji_0",
		"hunt_moji_4",
		"hunt_moji_5",
		"hunt_moji_10",
		"hunt_moji_11",
		"hunt_moji_16",
		"hunt_moji_17",
		"hunt_moji_18",
		"hunt_moji_22",
		"hunt_moji_23",
		"hunt_moji_26",
		"hunt_moji_27",
		"hunt_moji_28",
		"hunt_moji_29",
		"hunt_moji_30",
		"hunt_moji_31",
		"hunt_moji_34",
		"hunt_moji_1",
		"hunt_moji_2",
	};

    public static readonly string WarTextSpriteName = "war_moji";
    /// <summary>
    /// Same scheme for the war sheet, used by LoadWar.
    /// </summary>
    public static readonly string[] WarTextTable = {
        "war_moji_0",
        "war_moji_1",
        "war_moji_2",
        "war_moji_3",
        "war_moji_4",
        "war_moji_5",
        "war_moji_6",
        "war_moji_7",
        "war_moji_8",
        "war_moji_9",
        "war_moji_10",
        "war_moji_11",
        "war_moji_12",
    };

    public enum Scene
    {
        Hunt,
        War,
    }

    /// <summary>
    /// Set by Play, and NoticeEffectType.None when the parameterless Play is used.
    /// </summary>
    public Battle.NoticeEffectType noticeEffectType_
    {
        get;
        protected set;
    }

    public delegate void OnOpenDelegate(CmpNoticeEffectBase _notice);
    public delegate void OnCloseDelegate(CmpNoticeEffectBase _notice);

    public OnOpenDelegate openDelegate_;
    public OnCloseDelegate closeDelegate_;

    // 動作値設定
    protected float counter_;

    /// <summary>
    /// Mirrors Load but uses WarTextTable, RCATEGORY.War and Scene.War; the bundle and caching
    /// steps work the same way.
    /// </summary>
    public IEnumerator LoadWar(SpriteAsset _spriteAsset = null)
    {
        bool isLoad = false;
        if (_spriteAsset == null)
        {
            bool res = false;
            SpriteAsset.Load(SpriteAsset.BUNDLE.hunt_notice_effect, (SpriteAsset _data) =>
            {
                _spriteAsset = _data;
                res = true;
            });

            while (!res)
            {
                yield return 0;
            }
            isLoad = true;
        }

        if (_spriteAsset != null)
        {
            var list = Singleton<ResourceLoader>.instance.GetSpriteArray(RCATEGORY.War, WarTextSpriteName);
            if (list == null)
            {
                _spriteAsset.ReadMultipleSprite(WarTextSpriteName);
                var spriteList = _spriteAsset.GetMultipleSprite(WarTextSpriteName);
                list = new Sprite[WarTextTable.Length];
                for (int i = 0; i < WarTextTable.Length; i++)
                {
                    if (spriteList.ContainsKey(WarTextTable[i]))
                    {
                        list[i] = spriteList[WarTextTable[i]];
                    }
                }

                Singleton<ResourceLoader>.instance.AddSpriteArray(RCATEGORY.War, WarTextSpriteName, list);
            }
        }

        yield return StartCoroutine(_Load(_spriteAsset, Scene.War));

        if (isLoad && _spriteAsset != null)
        {
            _spriteAsset.CloseBundle();
            _spriteAsset = null;
        }
    }

    public IEnumerator Load(SpriteAsset _spriteAsset = null)
    {
        bool isLoad = false;
        // When no asset is passed, the bundle is loaded here and the coroutine yields each frame
        // until the callback runs. isLoad records that this method opened it and must close it.
        if (_spriteAsset == null)
        {
            bool res = false;
            SpriteAsset.Load(SpriteAsset.BUNDLE.hunt_notice_effect, (SpriteAsset _data) =>
            {
                _spriteAsset = _data;
                res = true;
            });

            while (!res)
            {
                yield return 0;
            }
            isLoad = true;
        }

        if (_spriteAsset != null)
        {
            var list = Singleton<ResourceLoader>.instance.GetSpriteArray(RCATEGORY.Hunting, TextSpriteName);
            // The array is built only if none is cached yet, so later loads reuse the first one.
            if (list == null)
            {
                _spriteAsset.ReadMultipleSprite(TextSpriteName);
                var spriteList = _spriteAsset.GetMultipleSprite(TextSpriteName);
                list = new Sprite[TextTable.Length];
                for (int i = 0; i < TextTable.Length; i++)
                {
                    if (spriteList.ContainsKey(TextTable[i]))
                    {
                        list[i] = spriteList[TextTable[i]];
                    }
                }

                Singleton<ResourceLoader>.instance.AddSpriteArray(RCATEGORY.Hunting, TextSpriteName, list);
            }
        }

        // _Load runs while the asset is still open; afterwards the bundle is closed only if it was
        // opened here.
        yield return StartCoroutine(_Load(_spriteAsset));

        if (isLoad && _spriteAsset != null)
        {
            _spriteAsset.CloseBundle();
            _spriteAsset = null;
        }
    }

    protected abstract IEnumerator _Load(SpriteAsset _spriteAsset, Scene _scene = Scene.Hunt);

    // 動作設定
    protected enum State
    {
        Idle,
        Begin,
        Open,
        View,
        Close,
        Finish,
    }

    protected State state_;

    /// <summary>
    /// Delegates are dropped before the subclass cleanup runs.
    /// </summary>
    private void OnDestroy()
    {
        openDelegate_ = null;
        closeDelegate_ = null;

        _OnDestroy();
    }

    protected abstract void _OnDestroy();

    private void Start()
    {
        _Start();
    }

    protected abstract void _Start();

    private void Update()
    {
        // Finish is checked before _Update, so when a subclass sets Finish, closeDelegate_ and
        // _Finish run on the next frame. Idle then stops the _Update calls.
        if (state_ == State.Finish)
        {
            if (closeDelegate_ != null)
            {
                closeDelegate_(this);
            }

            _Finish();
            state_ = State.Idle;
        }

        if (state_ != State.Idle)
        {
            _Update();
        }
    }

    protected abstract void _Update();

    protected abstract void _Finish();

    // 自動開始
    protected IEnumerator _DebugPlay()
    {
        // Waits one frame plus 4 s and then starts playback with NoticeEffectType.None.
        yield return 0;

        yield return new WaitForSeconds(4f);

        Play();
    }

    // 自動終了
    protected IEnumerator _DebugClose()
    {
        yield return new WaitForSeconds(4f);

        Close();
    }

    // 再生
    public void Play()
    {
        Play(NoticeEffectType.None);
    }

    /// <summary>
    /// counter_ is reset and Begin is entered before _Play, so subclass hooks can clear their own
    /// flags after the base reset.
    /// </summary>
    public void Play(NoticeEffectType _type)
    {
        noticeEffectType_ = _type;
        counter_ = 0f;
        state_ = State.Begin;

        _Play();
    }

    protected abstract void _Play();

    public void SetVisible(bool _visible)
    {
        _SetVisible(_visible);
    }

    protected abstract void _SetVisible(bool _visible);

    // 終了
    public void Close()
    {
        // Switches state directly from any state; from Idle this also makes Update start calling
        // _Update.
        state_ = State.Close;
    }

    protected void Open()
    {
        // The open callback is deferred by one frame through _Open.
        StartCoroutine(_Open());
    }

    private IEnumerator _Open()
    {
        yield return 0;

        if (openDelegate_ != null)
        {
            openDelegate_(this);
        }
    }

    /// <summary>
    /// Replaces only the alpha and keeps the RGB; a null or destroyed renderer is skipped through
    /// Unity's equality check.
    /// </summary>
    protected void SetColor(ref SpriteRenderer _renderer, float _alpha)
    {
        if (_renderer == null)
        {
            return;
        }

        Color c = _renderer.color;
        c.a = _alpha;

        _renderer.color = c;
    }
}
