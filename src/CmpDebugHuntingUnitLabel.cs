/*
 * Shows one row of the unit list: the unit's name and the first entry of its base HP, attack and
 * defence arrays. A tap passes the row's unit to the party scene's CloseSelector.
 */
using UnityEngine;

public class CmpDebugHuntingUnitLabel : MonoBehaviour {
    public UILabel text_name_;
    public UILabel text_hp_;
    public UILabel text_atk_;
    public UILabel text_def_;
    // ====================================== variable
    private MasterUnitData  master_;

    // ====================================== monobehaviour
    private void Start()
    {
    }

    private void Update()
    {
    }

    // ====================================== event
    public void SetData(MasterUnitData _master)
    {
        this.master_ = _master;
        this.text_name_.text    = this.master_.name_;
        // Index 0 of each base stat array is shown. SetData reads these arrays directly.
        this.text_hp_.text      = "" + this.master_.base_hp_[0];
        this.text_atk_.text     = "" + this.master_.base_atk_[0];
        this.text_def_.text     = "" + this.master_.base_def_[0];
    }

    public void OnTapBtnSelect()
    {
        GameObject.Find("SceneScript").GetComponent<CmpDebugHuntingPartyScene>().CloseSelector(this.master_);
    }
}
