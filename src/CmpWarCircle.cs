/*
 * Tracks which attribute colours are lit on a ring of UI pieces and runs a timed fever once every
 * piece is lit. AddColor lights pieces and plays a sound. Completing the set starts the fever
 * timer and calls the start delegate one frame later. Update ends fever after DEFAULT_FEVER_TIME
 * seconds: all pieces are cleared and the end delegate is called a frame later. FirstRoundSetup
 * picks three distinct random colours, which ExternalFirstAnimUpdate then lights one at a time.
 */
using System;
using System.Collections;
using UnityEngine;

public class CmpWarCircle : MonoBehaviour
{
    public delegate void OnStartFever();

    public delegate void OnEndFever();

    /// <summary>
    /// Fever length in seconds, used both for ending fever and for the remaining-time query.
    /// </summary>
    public const int DEFAULT_FEVER_TIME = 10;
    private static readonly int FIRST_SETUP_MAX = 3;
    /// <summary>
    /// The pool that FirstRoundSetup draws its starting colours from.
    /// </summary>
    private static readonly UnitParam.ATTRIBUTE[] RandmTable = new UnitParam.ATTRIBUTE[] {
                UnitParam.ATTRIBUTE.BLACK,UnitParam.ATTRIBUTE.BLUE,UnitParam.ATTRIBUTE.GREEN,
                UnitParam.ATTRIBUTE.ORANGE,UnitParam.ATTRIBUTE.PURPLE,UnitParam.ATTRIBUTE.RED,
                UnitParam.ATTRIBUTE.YELLOW };
    public UISprite[] piece_;
    private bool[] checkList_;
    private bool isFever_;
    public OnStartFever startFeverDelegate_;
    public OnEndFever endFeverDelegate_;
    private UnitParam.ATTRIBUTE[] firstSetupList_;
    private int firstSetupIndex_;
    private float firstSetupCounter_;
    /// <summary>
    /// Measures fever time; Pause and Resume stop and restart it without ending fever.
    /// </summary>
    private TimeKeeper timeKeeper_fever_ = new TimeKeeper();

    private void OnDestroy()
    {
        if (piece_ != null)
        {
            for (int i = 0; i < piece_.Length; i++)
            {
                piece_[i] = null;
            }
            piece_ = null;
        }
        if (checkList_ != null)
        {
            checkList_ = null;
        }
        isFever_ = false;
        startFeverDelegate_ = null;
        endFeverDelegate_ = null;
        if (firstSetupList_ != null)
        {
            firstSetupList_ = null;
        }
    }

    private void Start()
    {
        CreateColor();
    }

    private void Update()
    {
        if (isFever() && timeKeeper_fever_.CheckPassageSeconds(DEFAULT_FEVER_TIME))
        {
            EndFever();
        }
    }

    /// <summary>
    /// Creates checkList_ only once, sized to piece_, and clears everything. Start and
    /// FirstRoundSetup both call it, so either may run first.
    /// </summary>
    private void CreateColor()
    {
        if (checkList_ == null)
        {
            if (piece_ != null)
            {
                checkList_ = new bool[piece_.Length];
            }
            InitColor();
        }
    }

    public void FirstRoundSetup()
    {
        CreateColor();

        // -1 marks a slot not yet filled. Each draw is repeated until it differs from every filled
        // slot, which gives three distinct indexes out of seven.
        int[] inds = new int[FIRST_SETUP_MAX];
        for (int i = 0; i < inds.Length; i++)
        {
            inds[i] = -1;
        }
        for (int i = 0; i < inds.Length; i++)
        {
            bool isMatch;
            int index = -1;
            do
            {
                isMatch = false;

                index = UnityEngine.Random.Range(0, RandmTable.Length);
                foreach (int a in inds)
                {
                    if (a == -1)
                    {
                        continue;
                    }
                    if (index == a)
                    {
                        isMatch = true;
                    }
                }
            } while (isMatch);
            inds[i] = index;
        }

        firstSetupList_ = new UnitParam.ATTRIBUTE[FIRST_SETUP_MAX];
        for (int i = 0; i < firstSetupList_.Length; i++)
        {
            firstSetupList_[i] = RandmTable[inds[i]];
        }

        // -1 means nothing is lit yet; the first step after 0.15 s moves to index 0.
        firstSetupIndex_ = -1;
        firstSetupCounter_ = 0;
    }

    /// <summary>
    /// 最初の彩色を行います
    /// </summary>
    /// <returns>終了フラグ(true:最初の彩色終了)</returns>
    public bool ExternalFirstAnimUpdate()
    {
        if (firstSetupList_ == null)
        {
            return true;
        }

        // Each step waits more than 0.15 s. Indexes 0 to 2 light a colour, 3 is a pause, and at 4
        // the method reports done, about 0.75 s in all. Later calls stay capped at 4 and keep
        // returning true.
        firstSetupCounter_ += Time.deltaTime;
        bool act = false;
        if (firstSetupCounter_ > 0.15f)
        {
            firstSetupIndex_++;
            if (firstSetupIndex_ > FIRST_SETUP_MAX + 1)
            {
                firstSetupIndex_ = FIRST_SETUP_MAX + 1;
            }
            firstSetupCounter_ = 0;
            act = true;
        }

        if (act)
        {
            if (0 <= firstSetupIndex_ && firstSetupIndex_ < FIRST_SETUP_MAX)
            {
                AddColor(new UnitParam.ATTRIBUTE[] { firstSetupList_[firstSetupIndex_] });
            }
        }

        return firstSetupIndex_ == FIRST_SETUP_MAX + 1;
    }

    public void AddColor(UnitParam.ATTRIBUTE[] _color)
    {
        // フィーバー中は即終了
        if (isFever())
        {
            return;
        }
        if (_color != null && 0 < _color.Length)
        {
            foreach (UnitParam.ATTRIBUTE c in _color)
            {
                // Attribute value n lights piece n - 1, so piece_ must be ordered by attribute
                // value starting from 1. A colour that is already lit is not lit again, but the
                // sound still plays.
                int index = (int)c - 1;
                if (!checkList_[index])
                {
                    checkList_[index] = true;
                    piece_[index].gameObject.SetActive(true);
                }
            }

            int cnt = 0;
            foreach (bool b in checkList_)
            {
                if (b)
                {
                    cnt++;
                }
            }

            // Fever starts only when every piece is lit; until then each call plays the normal
            // colour sound.
            if (cnt == checkList_.Length)
            {
                Singleton<WarSound>.instance.Play(SoundResource.SE_WAR_TYPE.COLOR_COMPLETE);
                StartFever();
            }
            else
            {
                Singleton<WarSound>.instance.Play(SoundResource.SE_WAR_TYPE.COLOR_NORMAL);
            }
        }
    }

    private void StartFever()
    {
        isFever_ = true;
        timeKeeper_fever_.SetTime();
        StartCoroutine(RequestFeverStart());
    }

    private void EndFever()
    {
        // Clears the pieces and the fever flag before the end delegate runs a frame later.
        ResetFever();
        StartCoroutine(RequestFeverEnd());
    }

    public void PauseFever()
    {
        timeKeeper_fever_.Pause();
    }

    public void ResumeFever()
    {
        timeKeeper_fever_.Resume();
    }

    private IEnumerator RequestFeverStart()
    {
        // Waits one frame before calling the delegate, so the caller of AddColor or Update
        // finishes first.
        yield return 0;
        if (startFeverDelegate_ != null)
        {
            startFeverDelegate_();
        }
    }

    private IEnumerator RequestFeverEnd()
    {
        yield return 0;
        if (endFeverDelegate_ != null)
        {
            endFeverDelegate_();
        }
    }

    public void InitColor()
    {
        if (checkList_ != null)
        {
            for (int i = 0; i < checkList_.Length; i++)
            {
                checkList_[i] = false;
            }
        }
        if (piece_ != null)
        {
            for (int i = 0; i < piece_.Length; i++)
            {
                piece_[i].gameObject.SetActive(false);
            }
        }
        // Clearing the colours always ends fever as well.
        isFever_ = false;
    }

    public void ResetFever()
    {
        InitColor();
    }

    public bool isFever()
    {
        return isFever_;
    }

    public int getFeverTime()
    {
        if (!isFever())
        {
            return 0;
        }
        // Remaining fever time as whole seconds, with the fraction dropped; 0 outside fever.
        return (int)timeKeeper_fever_.GetTimeLeftSeconds(CmpWarCircle.DEFAULT_FEVER_TIME);
    }
}
