/*
 * Works out one attack's damage and size level from a unit, the battlefield and the wave bar, or
 * stores values given directly. The main constructor counts GOOD matchups to pick the level. It
 * then builds damage from field and unit stats and scales it by matchup, combo and random factors.
 * The getters only read the results.
 */
using System;
using UnityEngine;

public class WarAttackData
{
    private LEVEL level_;
    private int damage_ = 100;
    private float multiply_ = 1.0f;

    public enum LEVEL
    {
        S=0,
        M,
        L,
    };

    public WarAttackData(WarUnitData _unit, CmpWarBattleField _field, CmpWarWaveBar _bar)
    {
        UnitParam.ADVANTAGE spAdvantagelevel = MasterUnitData.CheckAdvantage(
            _unit.data_.master_.species_, _field.GetSpecies());
        UnitParam.ADVANTAGE[] coAdvantageLevel = MasterUnitData.CheckAdvantageWar(_unit.data_.color_, _field.GetAttribute());

        // Each GOOD matchup adds one, counting the species and every attribute entry, so two or
        // more gives L, one gives M and none gives S.
        int ad = 0;
        if (spAdvantagelevel == UnitParam.ADVANTAGE.GOOD)
        {
            ad++;
        }
        foreach (UnitParam.ADVANTAGE co in coAdvantageLevel)
        {
            if (co == UnitParam.ADVANTAGE.GOOD)
            {
                ad++;
            }
        }
        if (ad >= 2)
        {
            level_ = LEVEL.L;
        }
        else if (ad >= 1)
        {
            level_ = LEVEL.M;
        }
        else
        {
            level_ = LEVEL.S;
        }

        // Base damage can be zero or negative here, for example friend atk 30 + unit 20 - enemy
        // def 60 = -10, and the clamp below lifts it to 1.
        damage_ = _field.GetFieldStatusFriend().atk_ + _unit.war_atk_ - _field.GetFieldStatusEnemy().def_;

        float fMultiply = 1.0f;
        fMultiply *= MasterUnitData.GetSpeciesAdvantageMultiply(spAdvantagelevel);
        fMultiply *= MasterUnitData.GetAttributeAdvantageMultiplyWar(coAdvantageLevel);

        int nNumCombo = _bar.GetHitCountFriend();
        if (nNumCombo > 1)
        {
            // Each combo hit past the first adds 5 percent, so 3 hits give 110 and scale the
            // multiplier by 1.1, while 0 or 1 hits leave it unchanged.
            float cb = (nNumCombo - 1) * 5 + 100; // %
            fMultiply *= cb / 100.0f;
        }

        multiply_ = fMultiply;
        damage_ = (int)((float)damage_ * fMultiply);

        // The random factor is applied after multiply_ is stored, so GetDamageMultiply excludes
        // it, and both int casts truncate toward zero.
        damage_ = (int)((float)damage_ * UnityEngine.Random.Range(0.95f, 1.05f));
        if (damage_ <= 0)
        {
            damage_ = 1;
        }
    }

    /// <summary>
    /// Leaves multiply_ at its initial 1.0.
    /// </summary>
    public WarAttackData(int _damage, WarAttackData.LEVEL _level)
    {
        damage_ = _damage;
        level_ = _level;
    }

    public int GetDamage()
    {
        return damage_;
    }

    public float GetDamageMultiply()
    {
        return multiply_;
    }

    public LEVEL GetLevel()
    {
        return level_;
    }
}
