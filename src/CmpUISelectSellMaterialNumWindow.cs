/*
 * Lets the player choose how many units of one material to sell and reports that count back
 * through selectNumDelegate_. OpenWindow stores the material and starting count, places the window
 * on screen and opens it. OpenSetup fills in the name, icon and owned count and sets up the plus
 * and minus buttons. The plus and minus handlers, wired in Start to the tap and long-tap managers,
 * keep selectNum_ within 0 to the owned volume. No price is computed here. OK passes the material
 * and count to the delegate from the close callback, and Close passes nothing.
 */
using UnityEngine;

public class CmpUISelectSellMaterialNumWindow : CmpUIWindow {
    public static readonly string PrefabPath = "Prefabs/Smithy/SelectSellMaterialNumWindow";

    public UILabel labelMaterialName_;
    public UISprite spriteMaterialIcon_;
    public UILabel labelHaveValueName_;
    public UILabel labelSelectValueName_;

    public GameObject objPlusButton_;
    public GameObject objMinusButton_;

    public CmpLongTapManager tapMgrPlusButton_;
    public CmpLongTapManager tapMgrMinusButton_;

    /// <summary>
    /// Re-entry guard. OK and Close leave it set, which blocks plus and minus input until OpenSetup
    /// resets it on the next opening.
    /// </summary>
    bool isOverlap_ = false;

    public AllInOneMaterialData materialData_;
    int selectNum_;
    public OnSelectNumDelegate selectNumDelegate_;

    public CmpSmithyScene scene_;

    /// <summary>
    /// A hidden window sits 1000 units up instead of being deactivated. Start and SetHide use this
    /// position, and OpenWindow uses VisibleAnchor.
    /// </summary>
    private static readonly Vector3 InvisibleAnchor = new Vector3(0, 1000, 0);
    private static readonly Vector3 VisibleAnchor = Vector3.zero;

    protected override void OnDestroy() {
        base.OnDestroy();

        labelMaterialName_ = null;
        spriteMaterialIcon_ = null;
        labelHaveValueName_ = null;
        labelSelectValueName_ = null;

        objPlusButton_ = null;
        objMinusButton_ = null;

        tapMgrPlusButton_ = null;
        tapMgrMinusButton_ = null;

        materialData_ = null;

        selectNumDelegate_ = null;
        scene_ = null;
    }

    protected override void Awake() {
        base.Awake();
    }

    protected override void OpenSetup() {
        base.OpenSetup();

        isOverlap_ = false;

        spriteMaterialIcon_.atlas = scene_.materialAtlas_;

        labelMaterialName_.text = materialData_.master_.name_;
        spriteMaterialIcon_.spriteName = materialData_.master_.iconName_;
        labelHaveValueName_.text = string.Empty + materialData_.volume_;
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
        // The count label follows selectNum_ every frame, so the handlers never touch it.
        labelSelectValueName_.text = string.Empty + selectNum_;
    }

    public void Load() {
    }

    public void OpenWindow(AllInOneMaterialData _materialData, int _selectNum) {
        materialData_ = _materialData;

        selectNum_ = _selectNum;

        // OpenSetup reads materialData_, which is set above before Open() is called.
        transform.localPosition = VisibleAnchor;
        Open();
    }

    public void SetHide() {
        transform.localPosition = InvisibleAnchor;
    }

    void UpdateButtons() {
        // Plus disappears when the count equals the owned volume, and minus disappears at 0.
        if (selectNum_ < materialData_.volume_) {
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

    public void OnClickCloseButton() {
        if (isOverlap_) return;
        isOverlap_ = true;

        closeFinishDelegate_ = delegate () {
        };

        Close();
    }

    public void OnClickOKButton() {
        if (isOverlap_) return;
        isOverlap_ = true;

        // The callback is set before Close(), so the material and count are handed over from it. A
        // null selectNumDelegate_ simply closes.
        closeFinishDelegate_ = delegate () {
            if (selectNumDelegate_ != null) {
                selectNumDelegate_(materialData_, selectNum_);
            }
        };

        Close();
    }

    public void OnClickPlusButton() {
        if (isOverlap_) return;
        isOverlap_ = true;

        if (selectNum_ < materialData_.volume_) {
            selectNum_++;
        }

        UpdateButtons();
        // Only taps play the select sound; long-tap repeats are silent.
        Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.SELECT));
        isOverlap_ = false;
    }

    public void OnLongTappingPlusButton() {
        if (isOverlap_) return;
        isOverlap_ = true;
        if (selectNum_ < materialData_.volume_) {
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

    public delegate void OnSelectNumDelegate(AllInOneMaterialData _materialData, int _selectNum);
}
