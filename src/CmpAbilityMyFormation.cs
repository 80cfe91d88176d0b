/*
 * Holds the ten formation slots: it creates them as two columns of five and fills them from the
 * server deck whose id matches the formation number stored in the AbilityFormation intent. The
 * scene reads and rewrites the slots' data directly, then calls Renewal to redraw them.
 * CheckSetFomation tells the list whether an ability is already placed.
 */
using System.Collections;
using API;
using Dialog;
using UnityEngine;

public class CmpAbilityMyFormation : MonoBehaviour
{
	public GameObject preAbilityMyFormation_;

	/// <summary>
	/// Deck id that is loaded and saved; it comes from the intent's NowAbilityFormation value, or 0
	/// when no intent exists.
	/// </summary>
	public int nowAbilityFormation_;

	private CmpAbilityMyFormationItem[] abilityMyFormationItem_;

	public CmpAbilityMyFormationItem[] abilityMyFormationItem
	{
		get
		{
			return abilityMyFormationItem_;
		}
		set
		{
			abilityMyFormationItem_ = value;
		}
	}

	public int nowAbilityFormation => nowAbilityFormation_;

	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// Slots 0–4 sit at x 432 from y 209 down in steps of 84, and slots 5–9 at x 332 from y 179;
	/// slot 7 ends up at (332, 11). The server request is held in the request delegate so that a
	/// retry from the error dialog can call it again. The coroutine finishes only when a response
	/// succeeds.
	/// </summary>
	public IEnumerator _SetHuntingAbility(CmpBaseScene _cmpBase, SpriteAsset _abilityIconAssets, AllInOnePartyAbilityData[] _abilityList)
	{
		abilityMyFormationItem_ = new CmpAbilityMyFormationItem[10];
		for (int i = 0; i < abilityMyFormationItem_.Length; i++)
		{
			GameObject ability = NGUITools.AddChild(base.gameObject, preAbilityMyFormation_);
			ability.name = "Ability" + (i + 1);
			float topX = ((i >= 5) ? 332 : 432);
			float lineY = ((i >= 5) ? 179 : 209);
			float height = 84f;
			ability.transform.localPosition = new Vector3(topX, lineY - (float)((i < 5) ? i : (i - 5)) * height);
			ability.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
			abilityMyFormationItem_[i] = ability.GetComponent<CmpAbilityMyFormationItem>();
		}
		IntentManager instance = Singleton<IntentManager>.instance;
		IntentManager.Intent intent = instance.getIntent("AbilityFormation");
		if (intent == null)
		{
			intent = new IntentManager.Intent();
			instance.putIntent("AbilityFormation", intent);
			intent = instance.getIntent("AbilityFormation");
			nowAbilityFormation_ = 0;
		}
		else
		{
			nowAbilityFormation_ = intent.getInt("NowAbilityFormation");
		}
		yield return 0;
		bool res = false;
		System.Action request = null;
		request = delegate
		{
		Singleton<Connector>.instance.GetHuntingAbility_server(delegate(Response _res)
		{
			if (_res.isSuccess())
			{
				// Each slot takes the list entry whose master id equals the deck's id at that
				// index; slots past the deck's length, or ids not found in the list, stay empty.
				AllInOnePartyAbilityData[] formation = new AllInOnePartyAbilityData[abilityMyFormationItem_.Length];
				DeckData[] decks = _res.ReadDeck();
				DeckData deckData = null;
				if (decks != null)
				{
					for (int j = 0; j < decks.Length; j++)
					{
						if (decks[j] != null && decks[j].deckId_ == nowAbilityFormation_)
						{
							deckData = decks[j];
							break;
						}
					}
				}
				if (deckData != null)
				{
					int[] abilities_ = deckData.abilities_;
					for (int k = 0; k < abilityMyFormationItem_.Length; k++)
					{
						if (k < abilities_.Length)
						{
							for (int l = 0; l < _abilityList.Length; l++)
							{
								if (abilities_[k] == _abilityList[l].master_.id_)
								{
									formation[k] = _abilityList[l];
									break;
								}
							}
						}
						if (formation[k] != null)
						{
							abilityMyFormationItem_[k].SetData(formation[k], k + 1, _abilityIconAssets.GetSprite(formation[k].master_.icon_img_));
						}
						else
						{
							abilityMyFormationItem_[k].SetNullData(k + 1);
						}
					}
				}
				else
				{
					// With no deck matching the current formation number, every slot starts empty.
					for (int m = 0; m < abilityMyFormationItem_.Length; m++)
					{
						abilityMyFormationItem_[m].SetNullData(m + 1);
					}
				}
				res = true;
			}
			else
			{
				TraceLogUtility.Log("GetHunitngAbility: error");
				Singleton<Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(Dialog.DialogButtonType _type)
				{
					if (_type == Dialog.DialogButtonType.Positive)
					{
						_cmpBase.ShowLoadingDialog();
						request();
					}
				}, false);
			}
		});
		};
		request();
		yield return 0;
		while (!res)
		{
			yield return 0;
		}
	}

	/// <summary>
	/// Looks up each filled slot's icon in the given atlas and redraws the slot; empty slots are
	/// given a null icon.
	/// </summary>
	public void Renewal(SpriteAsset _abilityIconAssets)
	{
		for (int i = 0; i < abilityMyFormationItem_.Length; i++)
		{
			Sprite icon = null;
			if (abilityMyFormationItem_[i].data != null)
			{
				icon = _abilityIconAssets.GetSprite(abilityMyFormationItem_[i].data.master_.icon_img_);
			}
			abilityMyFormationItem_[i].Renewal(icon);
		}
	}

	public bool CheckSetFomation(int _abilityId)
	{
		for (int i = 0; i < abilityMyFormationItem_.Length; i++)
		{
			CmpAbilityMyFormationItem cmpAbilityMyFormationItem = abilityMyFormationItem_[i];
			if (cmpAbilityMyFormationItem.data != null && cmpAbilityMyFormationItem.data.master_.id_ == _abilityId)
			{
				return true;
			}
		}
		return false;
	}
}
