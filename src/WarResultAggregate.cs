/*
 * Counts thrown balls, which equal units, and combos for a war result in a shared instance that
 * Clear discards.
 */
using UnityEngine;
using UnityEngine.UI;

public class WarResultAggregate
{
    //ボールを投げた回数（つまりユニット数。）
    private int throwUnitCount_;
    //コンボ発生回数（オール発生含む）
    private int comboGenerationCount_;

    //外部から生成できないようにしているだけですね、今後使う可能性もあるのでシングルトンのままにしときましょう。
    private WarResultAggregate()
    {
    }

    //外部から書き換えできないようにしただけですね。今後使う場合があるかもしれないのでシングルトンのままで行きましょう。
    private static WarResultAggregate instance_ = new WarResultAggregate();

    /// <summary>
    /// Recreates the instance after Clear, so the counts restart at zero.
    /// </summary>
    public static WarResultAggregate GetInstance()
    {
        if (instance_ == null)
        {
            instance_ = new WarResultAggregate();
        }

        return instance_;
    }

    /// <summary>
    /// Drops the instance rather than zeroing its fields, so anyone holding the old reference keeps
    /// its counts.
    /// </summary>
    public static void Clear()
    {
        instance_ = null;
    }

    //ボールを投げた回数（つまりユニット数。）を増やす。
    public void AddThrowUnitCount()
    {
        throwUnitCount_ += 1;
    }
    //コンボ数を増やす。
    public void AddComboCount()
    {
        comboGenerationCount_ += 1;
    }

    //ボールを投げた回数（つまりユニット数。）を取得
    public int GetThroUnitCount()
    {
        return throwUnitCount_;
    }
    //コンボ数を取得する。
    public int GetComboCount()
    {
        return comboGenerationCount_;
    }
}
