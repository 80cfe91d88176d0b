/*
 * Builds a debug screen for a hunting party of nine slots, together with a hidden list of every
 * master unit. A slot opens the list through OpenSelector, and a unit label fills that remembered
 * slot through CloseSelector. Submit saves the filled slots as a JSON object keyed by slot index,
 * and only when the party passes its checks. LoadEditData reads that JSON back for _Start and for
 * LoadCharacterStatus, which builds battle unit data for other code.
 */
using UnityEngine;
using System.Collections.Generic;

public class CmpDebugHuntingPartyScene : CmpBaseScene {
    /// <summary>
    /// One saved slot: the parsed id, the level, and the master record. The master record stays
    /// null when the id is not in the master data.
    /// </summary>
    public class UnitData
    {
        public int id_;
        public int level_;
        public MasterUnitData master_;
    }

    // ====================================== constant
    private const int EDIT_NUM = 9;
    // ====================================== variable
    private GameObject panel_base_;
    private GameObject panel_list_;
    // ----- editor
    private CmpDebugHuntingPartyEditor[] editor_;
    private CmpDebugHuntingPartyEditor lastSelect_;

    // ====================================== monobehaviour
    public override void _Start()
    {
        // ----- base
        this.panel_base_ = GameObject.Find("panel_base");
        this.panel_base_.SetActive(true);
        // ----- list
        this.panel_list_ = GameObject.Find("panel_list");
        var label_parent = GameObject.Find("pos_label");
        var master = MasterUnitData.Load();
        int cnt = 0;
        foreach(var iii in master.Values)
        {
            var obj = Resources.Load("Prefabs/Debug/DebugHuntingUnitLabel") as GameObject;
            var label = NGUITools.AddChild(label_parent, obj);
            var lp = label.transform.localPosition;
            // Labels are placed 125 units apart going down, in the order master.Values returns
            // them.
            lp.y += cnt * -125;
            label.transform.localPosition = lp;
            label.GetComponent<CmpDebugHuntingUnitLabel>().SetData(iii);
            ++cnt;
        }
        this.panel_list_.SetActive(false);
        // ----- editor
        var data = LoadEditData();
        var parent = GameObject.Find("edit");
        this.editor_ = new CmpDebugHuntingPartyEditor[EDIT_NUM];
        for(int i=0; i<this.editor_.Length; ++i)
        {
            var obj = Resources.Load("Prefabs/Debug/DebugHuntingPartyEditor") as GameObject;
            GameObject editor = NGUITools.AddChild(parent, obj);
            Vector2 pos;
            pos = editor.transform.localPosition;
            // Slots form three columns of three. For i=5: x = (5/3)*420 = 420, and y = (5%3)*-205
            // = -410.
            pos.x = (i / 3) * 420;
            pos.y = (i % 3) * -205;
            editor.transform.localPosition = pos;
            this.editor_[i] = editor.GetComponent<CmpDebugHuntingPartyEditor>();

            // data has EDIT_NUM entries. An entry is null when the saved JSON has no key for that
            // slot.
            if (data[i] != null) {
                this.editor_[i].SetUnit(data[i].master_);
                this.editor_[i].SetLevel(data[i].level_);
            } else {
                this.editor_[i].RemoveData();
            }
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
    public void OnTapButtonCancel()
    {
        Application.LoadLevel("DebugScene");
    }
    
    public void OnTapButtonSubmit()
    {
        if(this.SaveEditData()) {
            Application.LoadLevel("DebugScene");
        }
    }
    
    // ====================================== private method
    // 保存
    private bool SaveEditData() {
        int player_num = 0;
        int data_num = 0;
        // ※JsonData.Parse()したものは、Dictionary<string,object>に変換される。
        //   intの連番では配列として処理されて、Dictionaryに変換しても要素数は
        //   0になる。依存関係を煩わせるのは避けたいので、文字列のハードコード
        //   で対応する。
        string str = "{";
        // Empty slots are skipped, but the saved key is still the slot index. So filled slots 1
        // and 3 give {"1":{"id":"2","lv":1},"3":{"id":"7","lv":5}}.
        for(int i=0; i<this.editor_.Length; ++i) {
            var editor = this.editor_[i];
            if(editor != null) {
                MasterUnitData unit = editor.GetUnit();
                if(unit != null) {
                    if (data_num > 0) {
                        str += ",";
                    }
                    str += "\"" + i + "\":{";
                    // id is written as a quoted string and lv as a number, which matches the
                    // GetString("id") and GetInt("lv") reads in LoadEditData.
                    str += "\"id\":\"" + unit.id_ + "\",";
                    str += "\"lv\":" + editor.GetLevel();
                    str += "}";
                    ++data_num;
                    if (unit.IsPlayer()) {
                        ++player_num;
                    }
                }
            }
        }
        str += "}";

        // プレイヤーが必ず必要
        // データは１～６
        if(data_num > 0 && data_num <= 6 && player_num == 1) {
            // Saving needs one to six filled slots with exactly one player unit among them. Seven
            // units or two players return false, and nothing is stored.
            SaveDataManager.GetInstance().Set(SaveData.SD_STR.debug_hunting_party, str); 
            return true;
        }
        return false;
    }

    private static UnitData[] LoadEditData() {
        UnitData[] data = new UnitData[EDIT_NUM];

        // The default party is used when nothing has been saved. It fills slots 1, 3, 4, 5 and 7.
        string json_text = SaveDataManager.GetInstance().Get(SaveData.SD_STR.debug_hunting_party, "{\"1\":{\"id\":\"2\",\"lv\":1},\"3\":{\"id\":\"7\",\"lv\":1},\"4\":{\"id\":\"0\",\"lv\":1},\"5\":{\"id\":\"10\",\"lv\":1},\"7\":{\"id\":\"3\",\"lv\":1}}");
        JsonData json = new JsonData();
        json.Parse(json_text);

        var master = MasterUnitData.Load();
        for(int i=0; i<data.Length; ++i)
        {
            // Only the keys "0" to "8" are looked up, so any other keys in the saved JSON are
            // ignored.
            var u = json.GetJson(string.Empty+i);
            if (u != null) {
                UnitData unit = new UnitData();
                // An id that is not a number leaves id_ at 0 while still reading the level.
                try {
                    unit.id_ = int.Parse(u.GetString("id"));
                } catch(System.Exception ) {
                }
                unit.level_ = u.GetInt("lv");

                // If the id is not in the master data, master_ stays null but the slot is still
                // returned as non-null.
                if(master.ContainsKey(unit.id_)) {
                    var mu = master[unit.id_];
                    unit.master_ = mu;
                }
                data[i] = unit;
            }
        }
        return data;
    }

    /// <summary>
    /// Returns nine entries, one per slot. Empty slots stay null, so slot positions are kept.
    /// </summary>
    public static AllInOneUnitData[] LoadCharacterStatus() {
        AllInOneUnitData[] aio_units = new AllInOneUnitData[EDIT_NUM];
        var data = LoadEditData();

        for(int i=0; i<aio_units.Length; ++i) {
            if (data[i] != null) {
                aio_units[i] = AllInOneUnitData.debug_load(data[i].master_, data[i].level_);
            }
        }
        return aio_units;
    }

    /// <summary>
    /// Remembers the asking slot for CloseSelector, swaps the panels, and scrolls the list back to
    /// its top.
    /// </summary>
    public void OpenSelector(CmpDebugHuntingPartyEditor _editor) {
        this.lastSelect_ = _editor;
        this.panel_base_.SetActive(false);
        this.panel_list_.SetActive(true);
        this.panel_list_.GetComponentInChildren<UIScrollView>().ResetPosition();
    }

    public void CloseSelector(MasterUnitData _select)
    {
        // Fills the slot from the last OpenSelector call, then shows the slot panel again.
        this.lastSelect_.SetUnit(_select);
        this.panel_base_.SetActive(true);
        this.panel_list_.SetActive(false);
    }
}
