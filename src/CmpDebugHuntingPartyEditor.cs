/*
 * Holds one party slot: it shows a unit name and a level input, and keeps the chosen unit (null
 * means the slot is empty). Tapping the unit button asks the scene object named SceneScript to
 * open the unit list for this slot.
 */
using UnityEngine;

public class CmpDebugHuntingPartyEditor : MonoBehaviour {
    public UILabel text_unit_;
    public UIInput text_lv_;
    // ------ current
    private MasterUnitData currentUnit_;

    // ====================================== monobehaviour
    private void Start()
    {
    }

    private void Update()
    {
    }

    // ====================================== event

    public void OnTapButton_Unit() {
        GameObject.Find("SceneScript").GetComponent<CmpDebugHuntingPartyScene>().OpenSelector(this);
    }

    public void OnTapButton_Remove() {
        this.RemoveData();
    }

    public void OnSubmit_Lv() {
    }

    // ====================================== function
    public void RemoveData() {
        this.text_unit_.text = "-";
        // Clearing a slot also resets its level text to "1".
        this.text_lv_.value = "1";
        this.currentUnit_ = null;
    }
    
    public void SetUnit(MasterUnitData _data) {
        this.text_unit_.text = _data.name_;
        this.currentUnit_ = _data;
    }

    public void SetLevel(int _level) {
        this.text_lv_.value = string.Empty + _level;
    }

    public MasterUnitData GetUnit() {
        return this.currentUnit_;
    }

    /// <summary>
    /// Empty input counts as level 1. Text that is not a number makes int.Parse throw.
    /// </summary>
    public int GetLevel() {
        string new_level = this.text_lv_.value;
        return (new_level != null && new_level.Length > 0) ? int.Parse(new_level) : 1;
    }
}
