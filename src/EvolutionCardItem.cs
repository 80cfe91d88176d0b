/*
 * A node in an evolution tree. Each card links back to its previous stage, forward to its next
 * stages, and to the line widgets drawn toward each next card.
 */
using UnityEngine;
using System.Collections.Generic;

public class EvolutionCardItem {
	public AllInOneUnitData currentUnit_;
	public AllInOneUnitData targetUnit_;
	public UnitParam.EvolutionData evolutionData_;
	public List<EvolutionCardItem> nextItem_;									//次の段階
	public EvolutionCardItem backItem_;									//1つ前の段階
	public Dictionary<UnitParam.EvolutionData.Condition, int> conditionValue_;	//必要条件
	public CmpEvolutionUnitCard cmpCard_;										//ユニットカードデータ
	public Dictionary<EvolutionCardItem, List<CmpUIEvolutionLine>> nextLines_;	//次に遷移するカード(多重遷移に対応する為)
	public UnitParam.ClassLog classLog_;										//【使用しない】＝【 nullセット】

	public EvolutionCardItem()
	{
		nextItem_ = new List<EvolutionCardItem>();
		nextLines_ = new Dictionary<EvolutionCardItem, List<CmpUIEvolutionLine>>();
		conditionValue_ = new Dictionary<UnitParam.EvolutionData.Condition, int>();
		classLog_ = null;
	}
	
	/// <summary>
	/// Returns true only when this card's unit is the one the previous card evolves into, compared
	/// by master id. A root card returns false.
	/// </summary>
	public bool IsToEvolution()
	{
		if (backItem_ == null)
		{
			return false;
		}
		if (backItem_.targetUnit_.master_.id_ == currentUnit_.master_.id_)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Drops references and empties the collections without touching the linked cards. It leaves
	/// the collections null, not empty.
	/// </summary>
	public void Clear()
	{
		currentUnit_ = null;
		targetUnit_ = null;
		evolutionData_ = null;
		
		if( nextItem_ != null)
		{
			nextItem_.Clear();
			nextItem_ = null;
		}
		
		backItem_ = null;
		
		cmpCard_ = null;
		
		if( nextLines_ != null)
		{
			nextLines_.Clear();
			nextLines_ = null;
		}
		
		if( conditionValue_ != null)
		{
			conditionValue_.Clear();
			conditionValue_ = null;
		}
		
		classLog_ = null;
	}
}
