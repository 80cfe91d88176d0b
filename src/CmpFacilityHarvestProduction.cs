/*
 * Plays the short harvest effect for one production: icons rise from the facility and either fly
 * into the matching status bar or fade out, while a "+amount" label floats up and fades.
 * StartHarvest must run first. It picks the status bar and sprite for the production type, creates
 * the icons with one timer each, and sets proStart, which gates Update. Update then steps each
 * icon through its state machine every frame. The object destroys itself when the last icon
 * reaches End.
 */
using UnityEngine;
using FacilityData = CmpFacilityItem.FacilityData;

public class CmpFacilityHarvestProduction : MonoBehaviour
{
    public static readonly string PrefabPath = "Prefabs/Facility/HarvestProduction";

    /// <summary>
    /// icon_, iconState_ and iconTimeKeeper_ are parallel arrays sized by the per-type count and
    /// indexed together.
    /// </summary>
    UISprite[] icon_;
    State[] iconState_;
    TimeKeeper[] iconTimeKeeper_;
    public UILabel label_plus_;
    TimeKeeper time_plusText_;

    /// <summary>
    /// Position of the facility the effect starts from; it is subtracted from a status bar's
    /// position to get the flight target in this object's space.
    /// </summary>
    Vector3 parentPosition_;
    GameObject state_GoldBar_;
    GameObject state_FoodBar_;
    GameObject state_ExpBar_;

    FacilityData.ProductionType proType_;
    bool proStart = false;

    /// <summary>
    /// Icons created per production type; each Production method destroys the object when the icon
    /// at index count - 1 reaches End.
    /// </summary>
    public static readonly int goldNumObject_ = 1;
    public static readonly int foodNumObject_ = 1;
    public static readonly int expNumObject_ = 1;

    /// <summary>
    /// Per-icon animation stage: Gold and Food go Init, Up, Inhale, End, while Exp goes Init,
    /// Start, Up, End.
    /// </summary>
    enum State
    {
        Init,
        Start,
        Up,
        Fall,
        Inhale,
        End
    }


    // Use this for initialization
    void Start()
    {

    }

    void OnDestroy()
    {

    }


    // Update is called once per frame
    void Update()
    {
        // Nothing animates until StartHarvest has created the icons and set this flag.
        if (proStart)
        {
            switch (proType_)
            {
                case FacilityData.ProductionType.Gold:
                    for (int i = 0; i < goldNumObject_; i++)
                    {
                        GoldProduction(i);
                    }
                    break;

                case FacilityData.ProductionType.Food:
                    for (int i = 0; i < foodNumObject_; i++)
                    {
                        FoodProduction(i);
                    }
                    break;

                case FacilityData.ProductionType.Exp:
                    for (int i = 0; i < expNumObject_; i++)
                    {
                        ExpProduction(i);
                    }
                    break;
            }

            // The plus label rises from Y 50 to 100 and fades from opaque to clear over 0.8
            // seconds, then stays clear; at 0.4 seconds it is at Y 75 with alpha 0.5.
            float DemoSec = 0.8f;
            if (time_plusText_.CheckPassageSeconds(DemoSec))
            {
                label_plus_.color = Color.clear;
            }
            else
            {
                // Elapsed time is the duration minus what the timer reports as left.
                float timeLeft = DemoSec - (float)time_plusText_.GetTimeLeftSeconds(DemoSec);
                Vector3 localPos = label_plus_.transform.localPosition;
                localPos.y = Mathf.Lerp(50f, 100f, timeLeft / DemoSec);
                label_plus_.transform.localPosition = localPos;
                label_plus_.color = new Color(label_plus_.color.r, label_plus_.color.g, label_plus_.color.b, Mathf.Lerp(1f, 0f, timeLeft / DemoSec));
            }
        }
    }

    public void StartHarvest(FacilityData.ProductionType _type, Vector3 _parentPosition, int _numGet)
    {
        proType_ = _type;
        parentPosition_ = _parentPosition;

        // 全部 + Valueになってると思います
        time_plusText_ = new TimeKeeper();
        icon_ = null;
        // The atlas prefab supplies the sprites: icon_3 for gold, icon_2 for food and icon_8 for
        // experience, each sized 50 by 50.
        GameObject atlasObj = Singleton<ResourceLoader>.instance.LoadPrefab("Image/Atlas/UI_1_Atlas");
        switch (proType_)
        {
            case FacilityData.ProductionType.Gold:
                // The bar found here is the Inhale target; Exp has no Inhale stage, so its bar is
                // looked up but never flown to.
                state_GoldBar_ = GameObject.Find("UI Root/State/Gold");
                icon_ = new UISprite[goldNumObject_];
                iconState_ = new State[goldNumObject_];
                iconTimeKeeper_ = new TimeKeeper[goldNumObject_];
                for (int i = 0; i < icon_.Length; i++)
                {
                    icon_[i] = NGUITools.AddSprite(gameObject, atlasObj.GetComponent<UIAtlas>(), "icon_3");
                    icon_[i].SetDimensions(50, 50);
                    iconState_[i] = State.Init;
                    iconTimeKeeper_[i] = new TimeKeeper();
                }
                break;

            case FacilityData.ProductionType.Food:
                state_FoodBar_ = GameObject.Find("UI Root/State/Food");
                icon_ = new UISprite[foodNumObject_];
                iconState_ = new State[foodNumObject_];
                iconTimeKeeper_ = new TimeKeeper[foodNumObject_];
                for (int i = 0; i < icon_.Length; i++)
                {
                    icon_[i] = NGUITools.AddSprite(gameObject, atlasObj.GetComponent<UIAtlas>(), "icon_2");
                    icon_[i].SetDimensions(50, 50);
                    iconState_[i] = State.Init;
                    iconTimeKeeper_[i] = new TimeKeeper();
                }
                break;

            case FacilityData.ProductionType.Exp:
                state_ExpBar_ = GameObject.Find("UI Root/State/Level");
                icon_ = new UISprite[expNumObject_];
                iconState_ = new State[expNumObject_];
                iconTimeKeeper_ = new TimeKeeper[expNumObject_];
                for (int i = 0; i < icon_.Length; i++)
                {
                    icon_[i] = NGUITools.AddSprite(gameObject, atlasObj.GetComponent<UIAtlas>(), "icon_8");
                    icon_[i].SetDimensions(50, 50);
                    iconState_[i] = State.Init;
                    iconTimeKeeper_[i] = new TimeKeeper();
                }
                break;


        }

        // The label timer starts here, so the 0.8-second float in Update is measured from this
        // call.
        label_plus_.text = "+" + _numGet;
        time_plusText_.SetTime();
        proStart = true;
    }

    private void GoldProduction(int _index)
    {

        // Every stage writes a position back at the end; stages that don't move the icon write
        // back its current position.
        Vector3 localPos = icon_[_index].transform.localPosition;
        float Demo = 5f;
        float DemoSec = 5f;
        switch (iconState_[_index])
        {
            // Init places the icon at Y 50 and starts the 1-second rise.
            case State.Init:
                localPos = new Vector3(0f, 50f, 0f);
                iconTimeKeeper_[_index].SetTime();
                iconState_[_index] = State.Up;
                break;

            case State.Up:

                Demo = 1f;
                if (iconTimeKeeper_[_index].CheckPassageSeconds(Demo))
                {
                    localPos.y = 100f;
                    icon_[_index].color = new Color(1f, 1f, 1f, 0.5f);
                    iconState_[_index] = State.Inhale;
                    iconTimeKeeper_[_index].SetTime();
                }
                else
                {
                    // During the rise, Y goes from 50 to 100 and alpha from 1 to 0.5; at 0.5
                    // seconds the icon is at Y 75 with alpha 0.75.
                    DemoSec = Demo - (float)iconTimeKeeper_[_index].GetTimeLeftSeconds(Demo);
                    localPos.y = Mathf.Lerp(50f, 100f, DemoSec / Demo);
                    float color = DemoSec / Demo;
                    icon_[_index].color = new Color(1f, 1f, 1f, 1f - color / 2);
                }

                break;

            case State.Inhale:

                // Gold flies to its bar in a fixed 0.25 seconds, whatever the distance.
                DemoSec = 0.25f;
                if (iconTimeKeeper_[_index].CheckPassageSeconds(DemoSec))
                {
                    // The icon is hidden but not removed; the object itself goes when the last
                    // index reaches End.
                    iconState_[_index] = State.End;
                    icon_[_index].color = new Color(1f, 1f, 1f, 0f);
                }
                else
                {
                    // 吸い込み
                    localPos = ExeInfale(
                        DemoSec,
                        new Vector3(0f, 100f, 0f),
                        state_GoldBar_.transform.localPosition,
                        parentPosition_,
                        iconTimeKeeper_[_index]);
                }

                break;

            case State.End:
                if (_index == goldNumObject_ - 1)
                {
                    Destroy(gameObject);
                }
                break;
        }

        icon_[_index].transform.localPosition = localPos;
    }


    private void FoodProduction(int _index)
    {

        Vector3 localPos = icon_[_index].transform.localPosition;
        float Demo = 5f;
        float DemoSec = 5f;
        switch (iconState_[_index])
        {
            case State.Init:
                localPos = new Vector3(0f, 50f, 0f);
                iconTimeKeeper_[_index].SetTime();
                iconState_[_index] = State.Up;
                break;

            case State.Up:

                Demo = 1f;
                if (iconTimeKeeper_[_index].CheckPassageSeconds(Demo))
                {
                    localPos.y = 100f;
                    icon_[_index].color = new Color(1f, 1f, 1f, 0.5f);
                    iconState_[_index] = State.Inhale;
                    iconTimeKeeper_[_index].SetTime();
                }
                else
                {
                    DemoSec = Demo - (float)iconTimeKeeper_[_index].GetTimeLeftSeconds(Demo);
                    localPos.y = Mathf.Lerp(50f, 100f, DemoSec / Demo);
                    float color = DemoSec / Demo;
                    icon_[_index].color = new Color(1f, 1f, 1f, 1f - color / 2);
                }

                break;

            case State.Inhale:

                // Food's flight time depends on the distance to the bar instead of being fixed;
                // see GetSecond.
                DemoSec = GetSecond(new Vector3(0f, 100f, 0f), state_FoodBar_.transform.localPosition, parentPosition_);
                if (iconTimeKeeper_[_index].CheckPassageSeconds(DemoSec))
                {
                    iconState_[_index] = State.End;
                    icon_[_index].color = new Color(1f, 1f, 1f, 0f);
                }
                else
                {
                    // 吸い込み
                    localPos = ExeInfale(
                        DemoSec,
                        new Vector3(0f, 100f, 0f),
                        state_FoodBar_.transform.localPosition,
                        parentPosition_,
                        iconTimeKeeper_[_index]);
                }

                break;

            case State.End:
                if (_index == foodNumObject_ - 1)
                {
                    Destroy(gameObject);
                }
                break;
        }

        icon_[_index].transform.localPosition = localPos;
    }

    private void ExpProduction(int _index)
    {

        Vector3 localPos = icon_[_index].transform.localPosition;
        float Demo = 5f;
        float DemoSec = 5f;
        switch (iconState_[_index])
        {
            case State.Init:
                localPos = new Vector3(0f, 50f, 0f);
                // Exp icons start invisible and appear after index × 0.2 seconds, which staggers
                // several icons; index 0 waits no time.
                icon_[_index].color = Color.clear;
                iconState_[_index] = State.Start;
                iconTimeKeeper_[_index].SetTime();
                break;
            case State.Start:
                if (iconTimeKeeper_[_index].CheckPassageSeconds(_index * 0.2f)) // とりあえずCountで
                {
                    icon_[_index].color = Color.white;
                    iconState_[_index] = State.Up;
                    iconTimeKeeper_[_index].SetTime();
                }
                break;
            case State.Up:

                Demo = 1f;
                if (iconTimeKeeper_[_index].CheckPassageSeconds(Demo))
                {
                    localPos.y = 100f;
                    icon_[_index].color = new Color(1f, 1f, 1f, 0f);
                    iconState_[_index] = State.End;
                    iconTimeKeeper_[_index].SetTime();
                }
                else
                {
                    // Exp fades fully during the rise, alpha 1 to 0, and ends there instead of
                    // flying to a bar.
                    DemoSec = Demo - (float)iconTimeKeeper_[_index].GetTimeLeftSeconds(Demo);
                    localPos.y = Mathf.Lerp(50f, 100f, DemoSec / Demo);
                    float color = DemoSec / Demo;
                    icon_[_index].color = new Color(1f, 1f, 1f, 1f - color);
                }

                break;

            case State.End:
                if (_index == expNumObject_ - 1)
                {
                    Destroy(gameObject);
                }
                break;
        }

        icon_[_index].transform.localPosition = localPos;
    }

    /// <summary>
    /// Flight time is the distance divided by 700 units per second, so 350 units take 0.5 seconds.
    /// </summary>
    private float GetSecond(Vector3 _start, Vector3 _goal, Vector3 _parent)
    {
        float distance = Vector3.Distance(_start, _goal + _parent);

        return distance / 700; // Speed調整
    }

    /// <summary>
    /// Interpolates from _start to the bar's position relative to the facility, with t = elapsed /
    /// _second. Mathf.Lerp clamps t to 0–1, so the icon stops at the target. Z is fixed at 1.
    /// </summary>
    private Vector3 ExeInfale(float _second, Vector3 _start, Vector3 _goal, Vector3 _parent, TimeKeeper _timeKeeper)
    {
        float passageTime = _second - (float)_timeKeeper.GetTimeLeftSeconds(_second);

        Vector3 endPos = _goal - _parent;

        return new Vector3(
            Mathf.Lerp(_start.x, endPos.x, passageTime / _second),
            Mathf.Lerp(_start.y, endPos.y, passageTime / _second),
            1
            );
    }
}
