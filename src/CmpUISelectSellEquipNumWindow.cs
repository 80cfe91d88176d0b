/*
 * Lets the player pick how many of one owned equipment item to sell, then passes the count and
 * gold to a confirmation window. OpenWindow stores the item and starting count and opens the
 * window, and OpenSetup shows the name, icon and owned count. The plus and minus handlers, hooked
 * to the tap managers in Start, keep selectNum_ within 0 to the owned volume and refresh button
 * visibility. Next computes the sale gold and, from the close callback, opens
 * checkSellEquipNumWindow_ with the item id, count and gold. Close and Stop close without further
 * action.
 */
using UnityEngine;

public class CmpUISelectSellEquipNumWindow : CmpUIWindow {
    public static readonly string PrefabPath = "Prefabs/Smithy/SelectSellEquipNumWindow";

    public UILabel labelEquipName_;
    public UISprite spriteEquipIcon_;
    public UILabel labelHaveValueName_;
    public UILabel labelSelectValueName_;

    public GameObject objPlusButton_;
    public GameObject objMinusButton_;

    public CmpLongTapManager tapMgrPlusButton_;
    public CmpLongTapManager tapMgrMinusButton_;

    /// <summary>
    /// Re-entry guard. Close, Stop and Next leave it true, so all input is ignored until OpenSetup
    /// clears it on the next opening.
    /// </summary>
    bool isOverlap_ = false;

    public CmpUICheckSellEquipNumWindow checkSellEquipNumWindow_;
    public AllInOneFitmentData equiptData_;
    public CmpSmithyScene scene_;

    int selectNum_;

    private static readonly Vector3 InvisibleAnchor = new Vector3(0, 1000, 0);
    private static readonly Vector3 VisibleAnchor = Vector3.zero;

    /// <summary>
    /// Names longer than this many characters get a single line break.
    /// </summary>
    private static readonly int EquipNameLineMaxLength = 12;

    protected override void OnDestroy() {
        base.OnDestroy();

        labelEquipName_ = null;
        spriteEquipIcon_ = null;
        labelHaveValueName_ = null;
        labelSelectValueName_ = null;

        objPlusButton_ = null;
        objMinusButton_ = null;

        tapMgrPlusButton_ = null;
        tapMgrMinusButton_ = null;

        equiptData_ = null;

        scene_ = null;
    }

    protected override void Awake() {
        base.Awake();
    }

    protected override void OpenSetup() {
        base.OpenSetup();

        isOverlap_ = false;

        spriteEquipIcon_.atlas = scene_.materialAtlas_;

        SetEquipName(equiptData_.master_.name_);
        spriteEquipIcon_.spriteName = equiptData_.master_.imgName_;
        labelHaveValueName_.text = string.Empty + equiptData_.volume_;
        UpdateButtons();
    }

    // Use this for initialization
    private void Start() {
        transform.localPosition = InvisibleAnchor;

        if (tweenControl_) {
            tweenControl_.Skip(false);
        }

        if (tapMgrPlusButton_ != null) {
            tapMgrPlusButton_.longTappingDelegate_ = OnLongTappingPlusButton;
            tapMgrPlusButton_.tapDelegate_ = OnClickPlusButton;
        }
        if (tapMgrMinusButton_ != null) {
            tapMgrMinusButton_.longTappingDelegate_ = OnLongTappingMinusButton;
            tapMgrMinusButton_.tapDelegate_ = OnClickMinusButton;
        }
    }

    // Update is called once per frame
    private void Update() {
        // The selected-count label is refreshed from selectNum_ every frame, so the handlers
        // change only the number.
        labelSelectValueName_.text = string.Empty + selectNum_;
    }

    public void Load() {
    }

    public void OpenWindow(AllInOneFitmentData _fitmentData, int _selectNum ) {
        equiptData_ = _fitmentData;

        selectNum_ = _selectNum;

        // OpenSetup reads equiptData_, which is assigned above before Open() is called.
        transform.localPosition = VisibleAnchor;
        Open();
    }

    public void SetHide() {
        transform.localPosition = InvisibleAnchor;
    }

    void UpdateButtons() {
        if (selectNum_ < equiptData_.volume_) {
            objPlusButton_.SetActive(true);
        } else {
            objPlusButton_.SetActive(false);
        }

        if (selectNum_ > 0) {
            objMinusButton_.SetActive(true);
        } else {
            objMinusButton_.SetActive(false);
        }
    }

    /// <summary>
    /// For a name longer than 12 characters, one newline is inserted before character index 12. A
    /// 20-character name becomes 12 characters, a line break, then 8. A name of exactly 12
    /// characters stays on one line.
    /// </summary>
    void SetEquipName(string _name) {
        string str = _name;
        if (EquipNameLineMaxLength < _name.Length) {
            str = string.Empty;
            for (int i = 0; i < _name.Length; i++) {
                if (i == EquipNameLineMaxLength) {
                    str += "\n";
                }
                str += _name[i];
            }
        }
        labelEquipName_.text = str;
    }

    public void OnClickCloseButton() {
        if (isOverlap_) return;
        isOverlap_ = true;

        closeFinishDelegate_ = delegate () {
        };

        Close();
    }

    public void OnClickStopButton() {
        if (isOverlap_) return;
        isOverlap_ = true;

        closeFinishDelegate_ = delegate () {
        };

        Close();
    }

    public void OnClickNextButton() {
        // Next does nothing unless the count is between 1 and the owned volume, so a count of 0
        // never reaches the confirmation window. The re-entry guard is checked only inside this
        // range.
        if( 0 < selectNum_ &&
            selectNum_ <= equiptData_.volume_ ) {

            if (isOverlap_) return;
            isOverlap_ = true;

            // The multiplier comes from entry 701 of the scene's parameter table. A value of zero
            // or below falls back to 0.5.
            float sellParameter = scene_.masterGameParameter_[701].paramter_;
            if (sellParameter <= 0) {
                sellParameter = 0.5f;
            }
            // Truncation happens once, on the total. Price 15, 3 units and multiplier 0.5 give
            // (int)22.5 = 22 gold.
            int getGold = (int)(equiptData_.master_.price_ * selectNum_ * sellParameter);

            // The gold is computed now and captured. The confirmation window is opened from the
            // close callback, and this step is skipped when none is assigned.
            closeFinishDelegate_ = delegate () {
                if(checkSellEquipNumWindow_ != null) {
                    checkSellEquipNumWindow_.OpenWindow(equiptData_.master_.id_, selectNum_, getGold);
                }
            };

            Close();
        }
    }

    public void OnClickPlusButton() {
        if (isOverlap_) return;
        isOverlap_ = true;

        if (selectNum_ < equiptData_.volume_) {
            selectNum_++;
        }

        // No price is shown while choosing; gold is computed only in OnClickNextButton, so only
        // button visibility needs refreshing here.
        UpdateButtons();
        Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.SELECT));
        isOverlap_ = false;
    }

    public void OnLongTappingPlusButton() {
        if (isOverlap_) return;
        isOverlap_ = true;

        if (selectNum_ < equiptData_.volume_) {
            selectNum_++;
        }

        UpdateButtons();
        isOverlap_ = false;
    }

    public void OnClickMinusButton() {
        if (isOverlap_) return;
        isOverlap_ = true;

        if (selectNum_ > 0) {
            selectNum_--;
        }

        UpdateButtons();
        Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.SELECT));
        isOverlap_ = false;
    }

    public void OnLongTappingMinusButton() {
        if (isOverlap_) return;
        isOverlap_ = true;
        if (selectNum_ > 0) {
            selectNum_--;
        }

        UpdateButtons();
        isOverlap_ = false;
    }
}
