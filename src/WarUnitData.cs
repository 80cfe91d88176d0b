/*
 * Holds a battle unit's data together with its war attack, its defence and a three-state use flag.
 * Attack is atk_ plus int_, so 50 + 20 gives 70. UseReset, UseStay and UseRun switch the state.
 * CheckReserve is true only after creation or UseReset.
 */
using UnityEngine;

/// <summary>
/// バトル中の動的ユニットデータ。
/// </summary>
public class WarUnitData {

    // command等で表示用するため。
    public AllInOneUnitData data_;

    // 表示中に変化していくステータス。
    public int war_atk_;
    public int war_def_;

    //使用済みフラグ。ユニットは、存在しても使えないときがあるので、チェックが必要。
    private bool used_;
    private bool stay_;

    /// <summary>
    /// 棄却予定。
    /// </summary>
    public WarUnitData(MasterUnitData _master, int _attribute = 0)
    {
        data_ = AllInOneUnitData.debug_load(_master, 1);
        // Zero keeps the colors from the loaded data, and any other value replaces them with that
        // single attribute.
        if (_attribute != 0)
        {
            data_.color_ = new UnitParam.ATTRIBUTE[] {
                MasterUnitData.IntToAttribute(_attribute),
            };
        }

        //戦闘用ステータス（Strにint_を足す）
        war_atk_ = data_.atk_ + data_.int_;
        war_def_ = data_.def_;

    }

    public WarUnitData(AllInOneUnitData _unitData)
    {
        data_ = _unitData;

        //戦闘用ステータス（Strにint_を足す）
        war_atk_ = data_.atk_ + data_.int_;
        war_def_ = data_.def_;
    }

    public void UseReset()
    {
        stay_ = false;
        used_ = false;
    }

    public void UseStay()
    {
        stay_ = true;
        used_ = false;
    }

    public void UseRun()
    {
        stay_ = false;
        used_ = true;
    }

    public bool CheckReserve()
    {
        return (!(stay_ || used_));
    }

    public bool CheckUsed()
    {
        return used_;
    }
}
