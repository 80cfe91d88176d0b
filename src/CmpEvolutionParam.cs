/*
 * Shows one stat before and after evolution in two labels. type_, set in the inspector, picks the
 * stat, SetData reads it from both AllInOneUnitData records, and SetParameter writes each number
 * to its own label. SPD maps to eva_.
 */
using UnityEngine;

public class CmpEvolutionParam : MonoBehaviour {
	
	public enum Type
	{
		HP,
		ATC,
		DEF,
		INT,
		SPD,
		HIT,
	}

	public UILabel fromParamLabel_;
	public UILabel toParamLabel_;
    public UISprite effectSprite_;
	public CmpEvolutionParam.Type type_ = CmpEvolutionParam.Type.HP;

	void OnDestroy()
	{
		fromParamLabel_ = null;
		toParamLabel_ = null;
        effectSprite_ = null;
	}

	void Start () {
		
	}
	
	void Update () {
		
	}
	
	public void SetData( AllInOneUnitData _fromUnit, AllInOneUnitData _toUnit)
	{
		// A type_ outside the six cases writes nothing. For the listed cases both units must be
		// non-null.
		switch( type_)
		{
			case CmpEvolutionParam.Type.HP:
			{
				int from = _fromUnit.hp_;
				int to = _toUnit.hp_;
				SetParameter( from, to);
			}
			break;
			case CmpEvolutionParam.Type.ATC:
			{
				int from = _fromUnit.atk_;
				int to = _toUnit.atk_;
				SetParameter( from, to);
			}
			break;
			case CmpEvolutionParam.Type.DEF:
			{
				int from = _fromUnit.def_;
				int to = _toUnit.def_;
				SetParameter( from, to);
			}
			break;
			case CmpEvolutionParam.Type.INT:
			{
				int from = _fromUnit.int_;
				int to = _toUnit.int_;
				SetParameter( from, to);
			}
			break;
			case CmpEvolutionParam.Type.SPD:
			{
				int from = _fromUnit.eva_;
				int to = _toUnit.eva_;
				SetParameter( from, to);
			}
			break;
			case CmpEvolutionParam.Type.HIT:
			{
				int from = _fromUnit.hit_;
				int to = _toUnit.hit_;
				SetParameter( from, to);
			}
			break;
		}
	}
	
	private void SetParameter( int _fromParam, int _toParam)
	{
		// Each label is written independently, so either may be unassigned. For 120 and 150 the
		// labels read 120 and 150.
		if (fromParamLabel_)
		{
			fromParamLabel_.text = _fromParam.ToString();
		}
		
		if (toParamLabel_)
		{
			toParamLabel_.text = _toParam.ToString();
		}
	}
}
