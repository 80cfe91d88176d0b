/*
 * Builds a debug screen for choosing up to ten party abilities. It shows a hidden list with one
 * label for every ability in the master data, and ten editor slots filled from the saved ids. A
 * slot calls OpenSelector, which swaps to the list and remembers that slot in lastSelect_.
 * CloseSelector then writes the chosen ability into that slot, so it depends on an earlier
 * OpenSelector call. Submit checks the slots, saves their ids as a comma-separated string and
 * returns to DebugScene. LoadPartyAbilities lets other code read the saved set back as master
 * records.
 */
using UnityEngine;
using API;
using Resources = UnityEngine.Resources;

public class CmpDebugHuntingAbilityScene : CmpBaseScene {
    // ====================================== constant
    private const int EDIT_NUM = 10;
    // ====================================== variable
    private GameObject panel_base_;
    private GameObject panel_list_;
    // ----- editor
    private CmpDebugHuntingAbilityEditor[] editor_;
    private CmpDebugHuntingAbilityEditor lastSelect_;
    // ====================================== monobehaviour
    public override void _Start()
    {
        // populate MasterPartyAbilityData as id/master key value
        var master = MasterPartyAbilityData.Load();
        // ----- base
        panel_base_ = GameObject.Find("panel_base");
        panel_base_.SetActive(true);
        // ----- list
        panel_list_ = GameObject.Find("panel_list");
        var label_parent = GameObject.Find("pos_label");
        int cnt = 0;
        // Each label sits 125 units below the one before it. For example, the third label (cnt 2)
        // is moved down by 250.
        foreach(var iii in master.Values)
        {
            var obj = Resources.Load("Prefabs/Debug/DebugHuntingAbilityLabel") as GameObject;
            var label = NGUITools.AddChild(label_parent, obj);
            var lp = label.transform.localPosition;
            lp.y += cnt * -125;
            label.transform.localPosition = lp;
            label.GetComponent<CmpDebugHuntingAbilityLabel>().SetData(iii);
            ++cnt;
        }
        // The list is hidden only after its labels exist, so the screen opens on the base panel
        // with the list already built.
        panel_list_.SetActive(false);
        // ----- editor
        int[] ids = LoadEditData();
        var parent = GameObject.Find("edit");
        this.editor_ = new CmpDebugHuntingAbilityEditor[EDIT_NUM];
        for(int i=0; i<this.editor_.Length; ++i)
        {
            var obj = Resources.Load("Prefabs/Debug/DebugHuntingAbilityEditor") as GameObject;
            GameObject editor = NGUITools.AddChild(parent, obj);
            Vector2 pos;
            pos = editor.transform.localPosition;
            // Slots form two columns of five. For i=7: x = (7/5)*620-190 = 430, and y =
            // (7%5)*-120+100 = -140.
            pos.x = (i / 5) * 620 - 190;
            pos.y = (i % 5) * -120 + 100;
            editor.transform.localPosition = pos;
            this.editor_[i] = editor.GetComponent<CmpDebugHuntingAbilityEditor>();
            // A slot is filled only when the saved list reaches index i and holds a non-zero id.
            // If fewer than ten ids are saved, the remaining slots stay empty.
            if (ids.Length > i && ids[i] != 0) {
                this.editor_[i].SetAbility(master[ids[i]]);
            } else {
                this.editor_[i].RemoveData();
            }
            this.editor_[i].SetNo(i + 1);
        }
    }

    public override void _Update()
    {
    }

    public override void _Awake()
    {
    }

    public override void _OnDestroy()
    {
    }

    // ====================================== event
    public void OnTapButtonCancel() {
        Application.LoadLevel("DebugScene");
    }

    public void OnTapButtonSubmit() {
        // The scene changes only when the save passes its checks. Otherwise the user stays on this
        // screen with the edits kept.
        if(this.SaveEditData()) {
            Application.LoadLevel("DebugScene");
        }
    }

    // ====================================== private method
    // 保存
    private bool SaveEditData() {
        bool chk_err = false;
        int data_num = 0;
        int[] ids = new int[EDIT_NUM];
        // The loop stops after the first slot whose ability matches an earlier slot's id. Empty
        // slots leave 0 in ids.
        for(int i=0; i<this.editor_.Length && !chk_err; ++i) {
            var editor = this.editor_[i];
            if(editor != null) {
                var ability = editor.GetAbility();
                if(ability != null) {
                    // 被りチェック
                    for(int j=0; j<i; ++j) {
                        if(ids[j] == ability.id_) {
                            chk_err = true;
                            break;
                        }
                    }
                    ids[i] = ability.id_;
                    ++data_num;
                }
            }
        }

        // １つでもデータがあり、被りがない場合のみ有効
        if(data_num > 0 && !chk_err) {
            // Only non-zero ids are joined, in slot order. For example, ids {3,0,7,0,...} becomes
            // "3,7".
            string err = string.Empty;
            for(int i=0; i<ids.Length; ++i) {
                if(ids[i] != 0) {
                    if(err.Length > 0) {
                        err += ",";
                    }
                    err += ids[i];
                }
            }
            SaveDataManager.GetInstance().Set(SaveData.SD_STR.debug_party_ability, err); 
            return true;
        }
        return false;
    }

    // 読込
    private static int[] LoadEditData() {
        // The default string is used when nothing has been saved under this key.
        string data = SaveDataManager.GetInstance().Get(SaveData.SD_STR.debug_party_ability, "1,2,3,4,5,6,25,11,23,24");
        string[] ids = data.Split(',');
        int[] ids_ = new int[ids.Length];
        // A parse failure ends the loop early, so the entries after it stay 0, and _Start treats
        // those as empty slots.
        try {
            for(int i=0; i<ids.Length; ++i) {
                ids_[i] = int.Parse(ids[i]);
            }
        } catch(System.Exception) {
        }

        return ids_;
    }

    /// <summary>
    /// Returns one master record per saved id, in saved order, without the empty-slot filtering
    /// that _Start does.
    /// </summary>
    public static MasterPartyAbilityData[] LoadPartyAbilities() {
        int[] ids_ = LoadEditData();
        var abilities = new MasterPartyAbilityData[ids_.Length];


        var master = MasterPartyAbilityData.Load();
        for(int i=0; i<abilities.Length; ++i) {
            abilities[i] = master[ids_[i]];
        }
        return abilities;
    }

    /// <summary>
    /// Remembers which slot asked, so that CloseSelector knows where to put the pick.
    /// </summary>
    public void OpenSelector(CmpDebugHuntingAbilityEditor _editor) {
        this.lastSelect_ = _editor;
        this.panel_base_.SetActive(false);
        this.panel_list_.SetActive(true);
        this.panel_list_.GetComponentInChildren<UIScrollView>().ResetPosition();
    }

    /// <summary>
    /// Writes into the slot from the last OpenSelector call, then shows the slot panel again.
    /// </summary>
    public void CloseSelector(MasterPartyAbilityData _select)
    {
        this.lastSelect_.SetAbility(_select);
        this.panel_base_.SetActive(true);
        this.panel_list_.SetActive(false);
    }
}
