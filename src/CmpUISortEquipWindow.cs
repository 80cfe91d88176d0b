/*
 * Edits the filter switches, the sort target and the sort direction used when selling equipment,
 * and stores them as a small JSON string under the filter_fitment_sell_ save key. Start loads the
 * saved state, or a default, into the bool arrays. OpenSetup paints each button from those arrays
 * and copies them into the Back arrays. Click handlers change the arrays and sprites in place:
 * switches toggle independently, while target and sort each keep one selected entry. On close, the
 * arrays are compared with the copy, and only if something differs is the state saved and
 * closeSortDelegate_ called from the close callback.
 */
using UnityEngine;

public class CmpUISortEquipWindow : CmpUIWindow {
    public static readonly string PrefabPath = "Prefabs/Smithy/SortEquipWindow";

    bool isOverlap_ = false;

    /// <summary>
    /// Each array is sized from its enum's value count and indexed by (int)labelKey. So each enum's
    /// values must run from 0 to count-1, and the object slots must be filled in that order.
    /// </summary>
    public GameObject[] objSortSwitch_ = new GameObject[System.Enum.GetValues(typeof(SmithyData.Statics.LABEL_SWITCH)).Length];
    public GameObject[] objSortTarget_ = new GameObject[System.Enum.GetValues(typeof(SmithyData.Statics.LABEL_SORT_TARGET)).Length];
    public GameObject[] objSort_ = new GameObject[System.Enum.GetValues(typeof(SmithyData.Statics.LABEL_SORT)).Length];
    public bool[] sortSwitch_ = new bool[System.Enum.GetValues(typeof(SmithyData.Statics.LABEL_SWITCH)).Length];
    public bool[] sortTarget_ = new bool[System.Enum.GetValues(typeof(SmithyData.Statics.LABEL_SORT_TARGET)).Length];
    public bool[] sortSort_ = new bool[System.Enum.GetValues(typeof(SmithyData.Statics.LABEL_SORT)).Length];
    /// <summary>
    /// The Back arrays hold the state as it was when the window opened; CheckChanged compares
    /// against them.
    /// </summary>
    public bool[] sortSwitchBack_ = new bool[System.Enum.GetValues(typeof(SmithyData.Statics.LABEL_SWITCH)).Length];
    public bool[] sortTargetBack_ = new bool[System.Enum.GetValues(typeof(SmithyData.Statics.LABEL_SORT_TARGET)).Length];
    public bool[] sortSortBack_ = new bool[System.Enum.GetValues(typeof(SmithyData.Statics.LABEL_SORT)).Length];
    
    private static readonly Vector3 InvisibleAnchor = new Vector3(0, 1000, 0);
    private static readonly Vector3 VisibleAnchor = Vector3.zero;

    public OnCloseSortWindowDelegate closeSortDelegate_;

    /// <summary>
    /// Save key under which the sort state string is read and written.
    /// </summary>
    private SaveData.SD_STR saveData_ = SaveData.SD_STR.filter_fitment_sell_;

    protected override void OnDestroy() {
        base.OnDestroy();

        objSortSwitch_ = null;
        objSortTarget_ = null;
        objSort_ = null;

        closeSortDelegate_ = null;
    }

    protected override void Awake() {
        base.Awake();
    }

    protected override void OpenSetup() {
        base.OpenSetup();

        isOverlap_ = false;

        // Each Update call draws the sprite and writes the value back to its array. The value is
        // then copied into the snapshot.
        foreach (SmithyData.Statics.LABEL_SWITCH labelKey in System.Enum.GetValues(typeof(SmithyData.Statics.LABEL_SWITCH))) {
            UpdateSwitch(objSortSwitch_[(int)labelKey], labelKey, sortSwitch_[(int)labelKey]);
            sortSwitchBack_[(int)labelKey] = sortSwitch_[(int)labelKey];
        }
        foreach (SmithyData.Statics.LABEL_SORT_TARGET labelKey in System.Enum.GetValues(typeof(SmithyData.Statics.LABEL_SORT_TARGET))) {
            UpdateSortTarget(objSortTarget_[(int)labelKey], labelKey, sortTarget_[(int)labelKey]);
            sortTargetBack_[(int)labelKey] = sortTarget_[(int)labelKey];
        }
        foreach (SmithyData.Statics.LABEL_SORT labelKey in System.Enum.GetValues(typeof(SmithyData.Statics.LABEL_SORT))) {
            UpdateSort(objSort_[(int)labelKey], labelKey, sortSort_[(int)labelKey]);
            sortSortBack_[(int)labelKey] = sortSort_[(int)labelKey];
        }
    }

    // Use this for initialization
    private void Start() {
        // The saved state is loaded into the arrays once, when the component starts, before the
        // window is moved off screen.
        LoadSort();

        transform.localPosition = InvisibleAnchor;

        if (tweenControl_) {
            tweenControl_.Skip(false);
        }
    }

    // Update is called once per frame
    private void Update() {
    }

    public void Load() {
    }

    public void OpenWindow() {
        transform.localPosition = VisibleAnchor;
        Open();
    }
    
    /// <summary>
    /// Builds the default state: every switch "1", target target_rare and sort sort_up. With three
    /// switch values the result is { "switch":"111", "target":"target_rare", "sort":"sort_up"}.
    /// </summary>
    public static string DefaultSort() {
        string newData = "{ \"switch\":\"";
        for (int i = 0; i < System.Enum.GetValues(typeof(SmithyData.Statics.LABEL_SWITCH)).Length; i++) {
            newData = newData + "1";
        }
        newData = newData + "\", \"target\":\"" + SmithyData.Statics.LABEL_SORT_TARGET.target_rare.ToString();
        newData = newData + "\", \"sort\":\"" + SmithyData.Statics.LABEL_SORT.sort_up.ToString();
        newData = newData + "\"}";

        return newData;
    }

    public void LoadSort() {
        string jsonString = SaveDataManager.GetInstance().Get(saveData_);
        // A null string from the save manager is replaced by DefaultSort.
        if (jsonString == null) {
            jsonString = DefaultSort();
        }

        JsonData jsonData = new JsonData();
        jsonData.Parse(jsonString);

        string data;

        data = jsonData.GetString("switch");
        TraceLogUtility.Log("data_switch:" + data);
        foreach (SmithyData.Statics.LABEL_SWITCH labelKey in System.Enum.GetValues(typeof(SmithyData.Statics.LABEL_SWITCH))) {
            // Character i of the switch string holds switch i's state, and "1" means on. For
            // example, "101" gives switch 0 on, switch 1 off and switch 2 on. The string must have
            // at least one character per enum value, or Substring throws.
            sortSwitch_[(int)labelKey] = data.Substring((int)labelKey, 1).Equals("1");
        }

        data = jsonData.GetString("target");
        TraceLogUtility.Log("data_target:" + data);
        foreach (SmithyData.Statics.LABEL_SORT_TARGET labelKey in System.Enum.GetValues(typeof(SmithyData.Statics.LABEL_SORT_TARGET))) {
            // Only the entry whose name equals the stored string becomes true. An unknown or empty
            // string leaves every target false.
            sortTarget_[(int)labelKey] = data.Equals(labelKey.ToString());
        }

        data = jsonData.GetString("sort");
        TraceLogUtility.Log("data_switch:" + data);
        foreach (SmithyData.Statics.LABEL_SORT labelKey in System.Enum.GetValues(typeof(SmithyData.Statics.LABEL_SORT))) {
            sortSort_[(int)labelKey] = data.Equals(labelKey.ToString());
        }
    }

    public void SaveSort() {
        string newData = "{ \"switch\":\"";
        for (int i = 0; i < System.Enum.GetValues(typeof(SmithyData.Statics.LABEL_SWITCH)).Length; i++) {
            // Values are read in enum order, so the "1" and "0" characters line up with the
            // positions LoadSort reads back.
            SmithyData.Statics.LABEL_SWITCH labelKey = (SmithyData.Statics.LABEL_SWITCH)System.Enum.GetValues(typeof(SmithyData.Statics.LABEL_SWITCH)).GetValue(i);
            if (sortSwitch_[(int)labelKey]) {
                newData = newData + "1";
            } else {
                newData = newData + "0";
            }
        }
        newData = newData + "\", \"target\":\"";
        // Only the first true entry is written. If none is true, the field is saved empty, which
        // LoadSort turns back into all false.
        foreach (SmithyData.Statics.LABEL_SORT_TARGET labelKey in System.Enum.GetValues(typeof(SmithyData.Statics.LABEL_SORT_TARGET))) {
            if (sortTarget_[(int)labelKey]) {
                newData = newData + labelKey.ToString();
                break;
            }
        }
        newData = newData + "\", \"sort\":\"";
        foreach (SmithyData.Statics.LABEL_SORT labelKey in System.Enum.GetValues(typeof(SmithyData.Statics.LABEL_SORT))) {
            if (sortSort_[(int)labelKey]) {
                newData = newData + labelKey.ToString();
                break;
            }
        }
        newData = newData + "\"}";

        SaveDataManager.GetInstance().Set(saveData_, newData);
    }

    public void SetHide() {
        transform.localPosition = InvisibleAnchor;
    }

    void UpdateSwitch(GameObject _obj, SmithyData.Statics.LABEL_SWITCH _label, bool _switch) {
        // The value is stored before drawing, so one call both updates the state and redraws the
        // button. UIButton.normalSprite is set alongside the sprite so both show the same on or
        // off image.
        sortSwitch_[(int)_label] = _switch;
        if (_switch) {
            _obj.GetComponent<UISprite>().spriteName = "sort_blue_on";
            _obj.GetComponent<UIButton>().normalSprite = "sort_blue_on";
        } else {
            _obj.GetComponent<UISprite>().spriteName = "sort_blue_off";
            _obj.GetComponent<UIButton>().normalSprite = "sort_blue_off";
        }
    }

    void UpdateSortTarget(GameObject _obj, SmithyData.Statics.LABEL_SORT_TARGET _label, bool _switch) {
        sortTarget_[(int)_label] = _switch;
        if (_switch) {
            _obj.GetComponent<UISprite>().spriteName = "sort_red_on";
            _obj.GetComponent<UIButton>().normalSprite = "sort_red_on";
        } else {
            _obj.GetComponent<UISprite>().spriteName = "sort_red_off";
            _obj.GetComponent<UIButton>().normalSprite = "sort_red_off";
        }
    }

    void UpdateSort(GameObject _obj, SmithyData.Statics.LABEL_SORT _label, bool _switch) {
        sortSort_[(int)_label] = _switch;
        if (_switch) {
            _obj.GetComponent<UISprite>().spriteName = "sort_green_on";
            _obj.GetComponent<UIButton>().normalSprite = "sort_green_on";
        } else {
            _obj.GetComponent<UISprite>().spriteName = "sort_green_off";
            _obj.GetComponent<UIButton>().normalSprite = "sort_green_off";
        }
    }

    /// <summary>
    /// Returns true at the first position where the current and opening states differ. Toggling a
    /// switch twice therefore counts as no change.
    /// </summary>
    public bool CheckChanged() {
        for(int i = 0; i < sortSwitch_.Length; i++) {
            if (sortSwitch_[i] != sortSwitchBack_[i]) {
                return true;
            }
        }
        for (int i = 0; i < sortTarget_.Length; i++) {
            if (sortTarget_[i] != sortTargetBack_[i]) {
                return true;
            }
        }
        for (int i = 0; i < sortSort_.Length; i++) {
            if (sortSort_[i] != sortSortBack_[i]) {
                return true;
            }
        }
        return false;
    }

    public void OnClickCloseButton() {
        if(isOverlap_ == true) { return; }
        isOverlap_ = true;

        // The state is saved before Close. The callback calls closeSortDelegate_ only when
        // something changed, so closing without edits neither writes nor notifies.
        bool isChanged = CheckChanged();
        if (isChanged) {
            SaveSort();
        }
        closeFinishDelegate_ = delegate () {
            if(isChanged && closeSortDelegate_ != null) {
                closeSortDelegate_();
            }
        };
        Close();
    }

    public void OnClickSortSwitch(GameObject _obj) {
        // Button GameObjects must be named exactly like LABEL_SWITCH members; a name that matches
        // none does nothing.
        string strKey = _obj.name;
        foreach (SmithyData.Statics.LABEL_SWITCH labelKey in System.Enum.GetValues(typeof(SmithyData.Statics.LABEL_SWITCH))) {
            if (labelKey.ToString().Equals(strKey)) {
                UpdateSwitch(_obj, labelKey, !sortSwitch_[(int)labelKey]);
                break;
            }
        }
    }

    public void OnClickBulkSwitchOn() {
        // Turns every switch on, using the objSortSwitch_ entry at each enum index.
        foreach (SmithyData.Statics.LABEL_SWITCH labelKey in System.Enum.GetValues(typeof(SmithyData.Statics.LABEL_SWITCH))) {
            UpdateSwitch(objSortSwitch_[(int)labelKey], labelKey, true);
        }
    }

    public void OnClickBulkSwitchOff() {
        foreach (SmithyData.Statics.LABEL_SWITCH labelKey in System.Enum.GetValues(typeof(SmithyData.Statics.LABEL_SWITCH))) {
            UpdateSwitch(objSortSwitch_[(int)labelKey], labelKey, false);
        }
    }

    public void OnClickSortTarget(GameObject _obj) {
        string strKey = _obj.name;

        // Works like a radio group: every target is cleared, then the one named like the clicked
        // object is set. Clicking target_rare leaves only target_rare on, and a name matching none
        // leaves all targets off.
        foreach (SmithyData.Statics.LABEL_SORT_TARGET labelKey in System.Enum.GetValues(typeof(SmithyData.Statics.LABEL_SORT_TARGET))) {
            UpdateSortTarget(objSortTarget_[(int)labelKey], labelKey, false);
            if (labelKey.ToString().Equals(strKey)) {
                UpdateSortTarget(objSortTarget_[(int)labelKey], labelKey, true);
            }
        }
    }

    public void OnClickSort(GameObject _obj) {
        string strKey = _obj.name;

        // The same one-of-many rule applies to the sort direction.
        foreach (SmithyData.Statics.LABEL_SORT labelKey in System.Enum.GetValues(typeof(SmithyData.Statics.LABEL_SORT))) {
            UpdateSort(objSort_[(int)labelKey], labelKey, false);
            if (labelKey.ToString().Equals(strKey)) {
                UpdateSort(objSort_[(int)labelKey], labelKey, true);
            }
        }
    }

    public delegate void OnCloseSortWindowDelegate();
}
