/*
 * Fills one stat label on an evolution-complete screen. The inspector-set type_ picks which stat
 * of the two AllInOneUnitData records to read, and SetData passes the before and after values to
 * SetParameter, which writes the after value into paramLabel_. Start hides effectSprite_ when one
 * is assigned, and nothing in this component shows it again. SetData reads type_ at call time, so
 * type_ must be set first.
 */
using UnityEngine;

public class CmpEvolutionCompleteParam : MonoBehaviour
{
    public enum Type
    {
        HP,
        ATC,
        DEF,
        INT,
        SPD,
        HIT,

    }

    public UILabel paramLabel_;
    public UISprite effectSprite_;
	public CmpEvolutionCompleteParam.Type type_ = CmpEvolutionCompleteParam.Type.HP;

    void OnDestroy()
    {
        paramLabel_ = null;
        effectSprite_ = null;
    }

    void Start()
    {
        // Unity treats an unassigned or destroyed object as false here, so an empty inspector slot
        // is skipped.
        if (effectSprite_)
        {
            effectSprite_.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        
    }

    public void SetData(AllInOneUnitData _fromUnit, AllInOneUnitData _toUnit)
    {
        // Each case reads the same-named field from both units, except SPD, which reads eva_. A
        // type_ outside the six cases leaves the label unchanged. For the listed cases both units
        // must be non-null.
        switch (type_)
        {
            case CmpEvolutionCompleteParam.Type.HP:
                {
                    int from = _fromUnit.hp_;
                    int to = _toUnit.hp_;
                    SetParameter(from, to);
                }
                break;
            case CmpEvolutionCompleteParam.Type.ATC:
                {
                    int from = _fromUnit.atk_;
                    int to = _toUnit.atk_;
                    SetParameter(from, to);
                }
                break;
            case CmpEvolutionCompleteParam.Type.DEF:
                {
                    int from = _fromUnit.def_;
                    int to = _toUnit.def_;
                    SetParameter(from, to);
                }
                break;
            case CmpEvolutionCompleteParam.Type.INT:
                {
                    int from = _fromUnit.int_;
                    int to = _toUnit.int_;
                    SetParameter(from, to);
                }
                break;
            case CmpEvolutionCompleteParam.Type.SPD:
                {
                    int from = _fromUnit.eva_;
                    int to = _toUnit.eva_;
                    SetParameter(from, to);
                }
                break;
            case CmpEvolutionCompleteParam.Type.HIT:
                {
                    int from = _fromUnit.hit_;
                    int to = _toUnit.hit_;
                    SetParameter(from, to);
                }
                break;
        }
    }

    private void SetParameter(int _fromParam, int _toParam)
    {
        // With no label assigned the call does nothing. For example, from 120 and to 150 make the
        // label show 150.
        if (paramLabel_)
        {
            paramLabel_.text = _toParam.ToString();
        }
    }
}
