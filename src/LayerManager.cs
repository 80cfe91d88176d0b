/*
 * Places sprites by name into a GameObject layer, a sorting layer, a sorting order and a depth,
 * using a fixed table per scene category built in the constructor. Each table entry is a list of
 * rows of names. A name's row index becomes its sortingOrder, and its position within the row
 * becomes a negative local z. SettingLayer looks a renderer up by its sprite's name, while the
 * anchor overload of ChangeSprite looks it up by a fixed anchor string, so several sprites can
 * share one placement.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// レイヤーマネージャー
/// </summary>
public class LayerManager : Singleton<LayerManager>
{
    //--------------------------------------------------------//
    #region 変数.

    /// <summary>
    /// 【暫定】シーン間で統一化が出来ていないのでこのクラス内で全てのシーンを管理している.
    /// </summary>
    private readonly Dictionary<RCATEGORY, Dictionary<Layers, Dictionary<SortingLayers, string[][]>>> layerDictionary_;
    #endregion
    //--------------------------------------------------------//

    /// <summary>
    /// インスタンス生成後の初期化.
    /// </summary>
    public LayerManager()
    {
        // Every category, layer and sorting layer first gets an empty jagged array, so indexing
        // any enum combination later never misses a key. Only Home and War are filled in
        // afterwards.
        layerDictionary_ = new Dictionary<RCATEGORY, Dictionary<Layers, Dictionary<SortingLayers, string[][]>>>();

        // 各シーン 
        foreach (RCATEGORY _category in System.Enum.GetValues(typeof(RCATEGORY)))
        {
            layerDictionary_.Add(_category, new Dictionary<Layers, Dictionary<SortingLayers, string[][]>>());

            // レイヤー
            foreach (Layers _layer in System.Enum.GetValues(typeof(Layers)))
            {
                layerDictionary_[_category].Add(_layer, new Dictionary<SortingLayers, string[][]>());

                // ソーティングレイヤー
                foreach (SortingLayers _sortLayer in System.Enum.GetValues(typeof(SortingLayers)))
                {
                    layerDictionary_[_category][_layer].Add(_sortLayer, new string[0][] { });
                }
            }
        }

        // ホーム
        var _home = layerDictionary_[RCATEGORY.Home];
        {
            // デフォルト
            Dictionary<SortingLayers, string[][]> _default = _home[Layers.Default];

            // Both Home background sprites share row 0, so both get sortingOrder 0 and differ only
            // in z (0 and -1).
            _default[SortingLayers.BackGround] = new string[][]{
                new[]{"bg", "bannar"}
            };
        }

        // バトル
        var _battle = layerDictionary_[RCATEGORY.War];
        {
            // デフォルト
            Dictionary<SortingLayers, string[][]> _default = _battle[Layers.Default];

            // Row 0 is drawn lowest. For example, back002 gets sortingOrder 0 and z 0, while
            // bar_wave_border, at index 3 in row 1, gets sortingOrder 1 and z -3.
            _default[SortingLayers.BackGround] = new string[][]{
                new[]{"back002", "e_imagebase", "p_imagebase", "dummy_face" }, // 背景.
                new[]{ "bar_wave_border2", "bar_bf_red", "bar_bf_green", "bar_wave_border", "clown_off", "clown_on", "stay000_2", "stay000_1"}, // 背景前面.
                new[]{ ToAnchor(LayerAnchor.NumGray) }
            };

            // Row 4 is whatever WarResourceLoader.GetUnitColorFileName returns when the
            // constructor runs. bar_bf_red also appears in the BackGround list, and a name listed
            // twice gets whichever entry the search reaches first.
            _default[SortingLayers.Default] = new string[][]{
                new[]{ "skill_window", "skill_empty", "stay000_3", "moji001"},
                new[]{ "species11",
                    "species12",
                    "species13",
                    "species14",
                    "species15",
                    "species16",
                    "species17",
                    "species21",
                    "species22",
                    "species23",
                    "species24",
                    "species25",
                    "species26",
                    "species27",
                    "species31",
                    "species32",
                    "species33",
                    "species34",
                    "species35",
                    "species36",
                    "species37", },
                new[]{"war_puti_0","war_puti_1","war_puti_2","war_puti_3","war_puti_4","war_puti_5","war_puti_6","war_puti_7","war_puti_8","war_puti_9", },
                new[]{ "bar_bf_blue", "bar_bf_red", "bar_bf_border", "ase", "unit_bar", "stay000_0"}, // 画面を覆う背景.
                WarResourceLoader.GetUnitColorFileName(),
                new[]{ ToAnchor(LayerAnchor.WarUnit), "species1", "species2",
                    "species3", "skill_up_atk_red", "skill_up_atk_green",
                    "skill_up_atk_blue", "skill_up_atk_orange",
                    "skill_up_atk_purple", "skill_up_atk_human", "skill_up_atk_demihuman", "skill_up_atk_beast", "skill_up_def", "skill_change_att", "skill_change_spe", "skill_random", "time_gauge_back", "time_gauge_bar", "time_gauge_border", "bar_time_border2", "bar_timebf_green", "bar_time_border" },
                new[]{ "10_SummonsEnemy_0", "07_Ability_Support_0", "war_attack_l_0", "war_attack_m_0", "war_attack_s_0", "gage_bachi_0"},
                new[]{ ToAnchor(LayerAnchor.NumRed), ToAnchor(LayerAnchor.NumBlue), "ball_red", "ball_blue", "war_moji2_combo", ToAnchor(LayerAnchor.WarNumCombo), ToAnchor(LayerAnchor.WarNumComboBonus) }
            };

            // ゲーム開始時.
            Dictionary<SortingLayers, string[][]> _front = _battle[Layers.Front];

            // These four sprites go to the Front layer's Default sorting layer, all at
            // sortingOrder 0.
            _front[SortingLayers.Default] = new string[][]{
                new[]{ "count4", "count0","countwin","countlose"}
            };
        }
    }

	/// <summary>
	/// スプライトの変更.
	/// </summary>
	/// <param name="_obj"></param>
	/// <param name="_spr"></param>
	/// <param name="_category"></param>
	public void ChangeSprite(GameObject _obj, Sprite _spr, RCATEGORY _category)
    {
        // Only swaps the sprite; layer, order and position stay as they were.
        if (_spr != null)
        {
            var sr = _obj.GetComponent<SpriteRenderer>();

            if (sr != null)
            {
                sr.sprite = _spr;
            }
        }
    }

    /// <summary>
    /// スプライトの変更(アンカー名に変更する場合).
    /// </summary>
    /// <param name="_obj"></param>
    /// <param name="_spr"></param>
    /// <param name="_category"></param>
    /// <param name="_anchor"></param>
    public void ChangeSprite(GameObject _obj, Sprite _spr, RCATEGORY _category, LayerAnchor _anchor)
    {
        if (_spr != null)
        {
            var sr = _obj.GetComponent<SpriteRenderer>();

            if (sr != null)
            {
                sr.sprite = _spr;

                // Placement uses the anchor string, not the new sprite's name. For example,
                // LayerAnchor.NumRed is looked up as "___NumRed___".
                SearchAndSet(sr, _category, ToAnchor(_anchor));
            }
        }
    }

    /// <summary>
    /// イニシャライザで自動で呼ばれるレイヤー設定.
    /// </summary>
    /// <param name="_cmp"></param>
    public void SettingLayer(CmpLayerManager _cmp)
    {
        // スプライト取得.
        var sr = _cmp.GetComponent<SpriteRenderer>();

        // The category comes from the CmpLayerManager, and the search key from the current
        // sprite's name.
        SearchAndSet(sr, _cmp.category_);
    }

    /// <summary>
    /// 固定値のアンカーを作る
    /// </summary>
    /// <param name="_anchor"></param>
    /// <returns></returns>
    private string ToAnchor(LayerAnchor _anchor)
    {
        // Three underscores on each side keep anchor keys apart from ordinary sprite names in the
        // same table.
        return "___" + _anchor.ToString() + "___";
    }

    /// <summary>
    /// レイヤー設定
    /// </summary>
    /// <param name="_obj"></param>
    private void SearchAndSet(SpriteRenderer _obj, RCATEGORY _category)
    {
        // A renderer without a sprite has no name to search and is left alone.
        if (_obj == null || _obj.sprite == null)
            return;

        SearchAndSet(_obj, _category, _obj.sprite.name);
    }

    /// <summary>
    /// ファイル名で指定してレイヤー設定
    /// </summary>
    /// <param name="_obj"></param>
    /// <param name="_category"></param>
    /// <param name="_search"></param>
    private void SearchAndSet(SpriteRenderer _obj, RCATEGORY _category, string _search)
    {
        // Searches every layer and sorting layer of the category and stops at the first exact,
        // case-sensitive match.
        foreach (var layer in layerDictionary_[_category])
        {
            foreach (var sortingLayerKey in layer.Value)
            {
                for (int i = 0; i < sortingLayerKey.Value.Length; ++i)
                {
                    for (int j = 0; j < sortingLayerKey.Value[i].Length; ++j)
                    {
                        if (_search.Equals(sortingLayerKey.Value[i][j]))
                        {
							// The Layers value is used directly as the GameObject layer number,
							// and the SortingLayers name as the sorting layer name. Both enums
							// must therefore match the project's layer setup.
							_obj.gameObject.layer = (int)layer.Key;
							_obj.sortingLayerName = sortingLayerKey.Key.ToString();
							_obj.sortingOrder = i;
                            Vector3 _pos = _obj.gameObject.transform.localPosition;
                            // Index j in the row becomes z = -j, so the fourth name gets z -3. x
                            // and y are kept.
                            _pos.z = -j;
                            _obj.gameObject.transform.localPosition = _pos;
							
                            return;
                        }
                    }
                }
            }
        }

        // With no match, nothing on the renderer changes apart from a sprite ChangeSprite may
        // already have set.
        TraceLogUtility.Log("[!] SearchAndSet: not hit --- [" + _search + "] len=" + _search.Length);
    }
}
