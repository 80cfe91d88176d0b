/*
 * Shows an info window for one material power: the player's power against the largest volume any
 * ability needs, the abilities tied to that power, and the owned or unowned materials and fitments
 * that grant it. SetData parks the window off-screen and starts a chain of coroutines and
 * callbacks that loads the player's powers, the ability icon bundle, the player's materials, their
 * fitments and the icon atlas, each stage starting the next only on success. Only after the last
 * stage are the grids filled and the window moved back and opened. A failed server call offers a
 * retry through an error dialog, while a failed bundle load restarts the info load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CmpMaterialPowerInfoWindow : CmpUIWindow, CmpMaterialDelegate
{
	public delegate void LoadEnd();

	private AllInOneFitmentData[] myFitment_;

	private AllInOneMaterialData[] myMaterial_;

	/// <summary>
	/// Power values by power ID; after loading it holds a key for every power in the master table,
	/// with 0 where the server sent none.
	/// </summary>
	private Dictionary<int, int> playerMaterialPower_;

	public GameObject preMaterialPowerItem_;

	public GameObject preAbilityStateItem_;

	private CmpBaseScene cmpBase_;

	private SpriteAsset abilityIconAssets_;

	private UIAtlas atlas_;

	private int powerID_;

	/// <summary>
	/// Full width in pixels of the window's power bar.
	/// </summary>
	private float baraWidth_ = 520f;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void SetData(int _powerId)
	{
		this.powerID_ = _powerId;
		// Keeps the window out of view while data loads; the load callback moves it back to the
		// origin before calling Open.
		base.transform.localPosition = new Vector3(0f, 1000f, 0f);
		base.StartCoroutine(this._LoadStart(delegate
		{
			base.transform.localPosition = new Vector3(0f, 0f, 0f);
			this.Open();
		}));
	}

	private IEnumerator _LoadStart(CmpMaterialPowerInfoWindow.LoadEnd _load)
	{
		// If this object has no CmpBaseScene, no load starts and the window stays off-screen.
		GameObject objScript = GameObject.Find("RootObject/Script");
		this.cmpBase_ = objScript.GetComponent<CmpBaseScene>();
		if (this.cmpBase_ != null)
		{
			this.cmpBase_.ShowLoadingDialog();
			// Waits one frame so the loading dialog can appear before the load begins.
			yield return 0;
			yield return base.StartCoroutine(this._LoadInfoData(_load));
		}
		yield break;
	}

	private IEnumerator _LoadInfoData(CmpMaterialPowerInfoWindow.LoadEnd _load)
	{
		yield return 0;
		base.StartCoroutine(this._LoadMaterialPower(delegate
		{
			// The indexer lookup relies on _LoadMaterialPower having filled every master power ID
			// with at least 0.
			int num = this.playerMaterialPower_[this.powerID_];
			int maxMaterialPower = CmpMaterialPowerInfoWindow.GetMaxMaterialPower(this.powerID_);
			MasterMaterialData.LoadTable();
			this.windowUISprite_.transform.FindChild("NameFrame/Name").GetComponent<UILabel>().text = MasterMaterialData.TABLE_POWER[this.powerID_];
			// Once the player's power reaches the maximum, "-" replaces the maximum.
			this.windowUISprite_.transform.FindChild("BarBase/Max").GetComponent<UILabel>().text = ((num < maxMaterialPower) ? (string.Empty + maxMaterialPower) : "-");
			this.windowUISprite_.transform.FindChild("BarBase/Value").GetComponent<UILabel>().text = string.Empty + num;
            // e.g. power 30 of max 60 gives 30 * 520 / 60 = 260 px; power 90 would give 780 and is
            // clamped to 520 below.
            int width = (int)((float)num * this.baraWidth_ / (float)maxMaterialPower);
			if ((float)width >= this.baraWidth_)
			{
				width = (int)this.baraWidth_;
			}
			this.windowUISprite_.transform.FindChild("BarBase/Bar").GetComponent<UI2DSprite>().SetDimensions(width, 50);
			// A new loading dialog covers the bundle load and is dismissed in its callback.
			this.cmpBase_.ShowLoadingDialog();
			SpriteAsset.Load(SpriteAsset.BUNDLE.abilityicon, delegate(SpriteAsset _data)
			{
				this.cmpBase_.DismissLoadingDialgog(null);
				if (_data.isSuccess())
				{
					// Sprites are read before the bundle is closed, and the asset is kept so
					// SetAbilityData can fetch icons through GetSprite.
					_data.ReadAllSprite();
					_data.CloseBundle();
					this.abilityIconAssets_ = _data;
					// Stage order is materials, then fitments, then the atlas; SetItem needs
					// myMaterial_, myFitment_ and atlas_ all set.
					base.StartCoroutine(this._LoadMaterial(delegate
					{
						base.StartCoroutine(this._LoadFitment(delegate
						{
							Singleton<MaterialIconManager>.instance.GetIconAtlas(delegate(UIAtlas _atlas)
							{
								this.atlas_ = _atlas;
								this.SetAbilityData();
								this.SetItem();
								_load();
							});
						}));
					}));
				}
				else
				{
					// On a bundle failure the whole info load reruns, including the material power
					// request.
					base.StartCoroutine(this._LoadInfoData(_load));
				}
			});
		}));
		// The outer coroutine finishes without waiting for the callback chain, so _LoadStart's
		// wait ends before the data arrives.
		yield return 0;
		yield break;
	}

	/// <summary>
	/// Shows the loading dialog, waits a frame, then asks the server for the player's powers; any
	/// non-Positive button on the error dialog leaves the chain stopped and _load is never called.
	/// </summary>
	private IEnumerator _LoadMaterialPower(CmpMaterialPowerInfoWindow.LoadEnd _load)
	{
		this.cmpBase_.ShowLoadingDialog();
		yield return 0;
		Singleton<API.Connector>.instance.GetPlayerMaterialPower(delegate(API.Response _res)
		{
			this.cmpBase_.DismissLoadingDialgog(null);
			if (_res.isSuccess())
			{
				this.playerMaterialPower_ = _res.ReadMaterialPowers();
				MasterMaterialData.LoadTable();
				// Adds a 0 entry for each master power the response omitted, so later lookups by
				// powerID_ find a key.
				foreach (int current in MasterMaterialData.TABLE_POWER.Keys)
				{
					if (!this.playerMaterialPower_.ContainsKey(current))
					{
						this.playerMaterialPower_[current] = 0;
					}
				}
				_load();
			}
			else
			{
				Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(Dialog.DialogButtonType _type)
				{
					if (_type == Dialog.DialogButtonType.Positive)
					{
						base.StartCoroutine(this._LoadMaterialPower(_load));
					}
				}, false);
			}
		});
	}

	/// <summary>
	/// Requests the player's abilities and parses them into a local array, then calls _load; on
	/// failure it offers the same retry dialog as the other loaders.
	/// </summary>
	private IEnumerator _LoadAbility(CmpMaterialPowerInfoWindow.LoadEnd _load)
	{
		this.cmpBase_.ShowLoadingDialog();
		yield return 0;
		Singleton<API.Connector>.instance.GetAbilities_server(delegate(API.Response _res)
		{
			if (_res.isSuccess())
			{
                AllInOnePartyAbilityData[] partyGroupAbilityAIO = AllInOnePartyAbilityData.Parse(_res.ReadAbilities());
				_load();
			}
			else
			{
				Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(Dialog.DialogButtonType _type)
				{
					if (_type == Dialog.DialogButtonType.Positive)
					{
						base.StartCoroutine(this._LoadAbility(_load));
					}
				}, false);
			}
		});
	}

	/// <summary>
	/// Same pattern as _LoadMaterialPower; on success the player's materials are parsed into
	/// myMaterial_ before _load runs.
	/// </summary>
	private IEnumerator _LoadMaterial(CmpMaterialPowerInfoWindow.LoadEnd _load)
	{
		this.cmpBase_.ShowLoadingDialog();
		yield return 0;
		Singleton<API.Connector>.instance.GetMaterials(delegate(API.Response _res)
		{
			this.cmpBase_.DismissLoadingDialgog(null);
			if (_res.isSuccess())
			{
				this.myMaterial_ = AllInOneMaterialData.Parse(_res.ReadMaterials(true));
				_load();
			}
			else
			{
				Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(Dialog.DialogButtonType _type)
				{
					if (_type == Dialog.DialogButtonType.Positive)
					{
						base.StartCoroutine(this._LoadMaterial(_load));
					}
				}, false);
			}
		});
	}

	/// <summary>
	/// Same pattern again; on success the player's fitments are parsed into myFitment_.
	/// </summary>
	private IEnumerator _LoadFitment(CmpMaterialPowerInfoWindow.LoadEnd _load)
	{
		this.cmpBase_.ShowLoadingDialog();
		yield return 0;
		Singleton<API.Connector>.instance.GetFitments(delegate(API.Response _res)
		{
			this.cmpBase_.DismissLoadingDialgog(null);
			if (_res.isSuccess())
			{
				this.myFitment_ = AllInOneFitmentData.Parse(_res.ReadFitments(true));
				_load();
			}
			else
			{
				Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(Dialog.DialogButtonType _type)
				{
					if (_type == Dialog.DialogButtonType.Positive)
					{
						base.StartCoroutine(this._LoadFitment(_load));
					}
				}, false);
			}
		});
	}

	/// <summary>
	/// Adds one ability row for each master ability whose material_type_ equals powerID_, each
	/// given the player's power for that ID and its icon from the loaded bundle.
	/// </summary>
	private void SetAbilityData()
	{
		UIGrid component = this.windowUISprite_.transform.FindChild("AbilityScroll/Scroll View/Grid").GetComponent<UIGrid>();
		Dictionary<int, MasterPartyAbilityData> dictionary = MasterPartyAbilityData.Load();
		using (Dictionary<int, MasterPartyAbilityData>.ValueCollection.Enumerator enumerator = dictionary.Values.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				MasterPartyAbilityData current = enumerator.Current;
				if (current.material_type_ == this.powerID_)
				{
					GameObject gameObject = NGUITools.AddChild(component.gameObject, this.preAbilityStateItem_);
					gameObject.GetComponent<CmpAbilityStateItem>().SetData(current, this.playerMaterialPower_[this.powerID_], this.abilityIconAssets_.GetSprite(current.icon_img_));
				}
			}
		}
		// The grid is laid out only after all rows are added, then the scroll view is returned to
		// its start.
		component.Reposition();
		this.windowUISprite_.transform.FindChild("AbilityScroll/Scroll View").GetComponent<UIScrollView>().ResetPosition();
	}

	/// <summary>
	/// Fills one grid in four passes, in this order: owned materials, owned fitments, then unowned
	/// master materials and unowned master fitments; each pass adds only entries whose power value
	/// for powerID_ is above 0.
	/// </summary>
	public void SetItem()
	{
		UIGrid component = this.windowUISprite_.transform.FindChild("MaterialScroll/Scroll View/Grid").GetComponent<UIGrid>();
		for (int i = 0; i < this.myMaterial_.Length; i++)
		{
			if (this.myMaterial_[i].master_.power_.ContainsKey(this.powerID_))
			{
				if (this.myMaterial_[i].master_.power_[this.powerID_] > 0)
				{
					GameObject gameObject = NGUITools.AddChild(component.gameObject, this.preMaterialPowerItem_);
					gameObject.GetComponent<CmpMaterialItem>().SetData(this.myMaterial_[i], this.atlas_);
				}
			}
		}
		component.Reposition();
		for (int j = 0; j < this.myFitment_.Length; j++)
		{
			if (this.myFitment_[j].master_.power_.ContainsKey(this.powerID_))
			{
				if (this.myFitment_[j].master_.power_[this.powerID_] > 0)
				{
					GameObject gameObject2 = NGUITools.AddChild(component.gameObject, this.preMaterialPowerItem_);
					gameObject2.GetComponent<CmpMaterialItem>().SetData(this.myFitment_[j], this.atlas_);
				}
			}
		}
		component.Reposition();
		Dictionary<int, MasterMaterialData> dictionary = MasterMaterialData.Load();
		using (Dictionary<int, MasterMaterialData>.ValueCollection.Enumerator enumerator = dictionary.Values.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				MasterMaterialData current = enumerator.Current;
				// Master entries the player owns were already added in the first passes; the rest
				// are shown as question placeholders.
				if (!this.SearchMaterial(current.id_))
				{
					if (current.power_.ContainsKey(this.powerID_))
					{
						if (current.power_[this.powerID_] > 0)
						{
							GameObject gameObject3 = NGUITools.AddChild(component.gameObject, this.preMaterialPowerItem_);
							gameObject3.GetComponent<CmpMaterialItem>().SetData_Question();
						}
					}
				}
			}
		}
		component.Reposition();
		Dictionary<int, MasterFitmentData> dictionary2 = MasterFitmentData.Load();
		using (Dictionary<int, MasterFitmentData>.ValueCollection.Enumerator enumerator2 = dictionary2.Values.GetEnumerator())
		{
			while (enumerator2.MoveNext())
			{
				MasterFitmentData current2 = enumerator2.Current;
				if (!this.SearchFitment(current2.id_))
				{
					if (current2.power_.ContainsKey(this.powerID_))
					{
						if (current2.power_[this.powerID_] > 0)
						{
							GameObject gameObject4 = NGUITools.AddChild(component.gameObject, this.preMaterialPowerItem_);
							gameObject4.GetComponent<CmpMaterialItem>().SetData_Question();
						}
					}
				}
			}
		}
		component.Reposition();
		this.windowUISprite_.transform.FindChild("MaterialScroll/Scroll View").GetComponent<UIScrollView>().ResetPosition();
	}

	/// <summary>
	/// Linear scan of the player's fitments by master ID, true on the first match.
	/// </summary>
	private bool SearchFitment(int _id)
	{
		for (int i = 0; i < this.myFitment_.Length; i++)
		{
			if (this.myFitment_[i].master_.id_ == _id)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Linear scan of the player's materials by master ID, true on the first match.
	/// </summary>
	private bool SearchMaterial(int _id)
	{
		for (int i = 0; i < this.myMaterial_.Length; i++)
		{
			if (this.myMaterial_[i].master_.id_ == _id)
			{
				return true;
			}
		}
		return false;
	}

	public void TapClose()
	{
		this.Close();
	}

	public void OnTouchDown(GameObject _obj, Vector3 _worldPos)
	{
	}

	public void OnTouchDrag(GameObject _obj, Vector3 _worldPos)
	{
	}

	/// <summary>
	/// With _over false, tapping an item the player holds (volume above 0) loads the learning scene
	/// for materials or the fitment learning scene for fitments; items with no material or fitment
	/// data do nothing.
	/// </summary>
	public void OnTouchUp(GameObject _obj, Vector3 _worldPos, bool _over)
	{
		if (!_over)
		{
			CmpMaterialItem component = _obj.GetComponent<CmpMaterialItem>();
			if (component.materialData != null)
			{
				if (component.materialData.volume_ > 0)
				{
					Singleton<FadeManager>.instance.LoadLevel("AbilityLearningScene");
				}
			}
			if (component.fitmentData != null)
			{
				if (component.fitmentData.volume_ > 0)
				{
					Singleton<FadeManager>.instance.LoadLevel("AbilityLearningFitmentScene");
				}
			}
		}
	}

	/// <summary>
	/// Returns the largest material_volume_ among master abilities of this power type, or 0 if none
	/// match; e.g. volumes 10, 30 and 20 give 30. Null entries are skipped.
	/// </summary>
	public static int GetMaxMaterialPower(int _powerId)
	{
		int num = 0;
		Dictionary<int, MasterPartyAbilityData> dictionary = MasterPartyAbilityData.Load();
		using (Dictionary<int, MasterPartyAbilityData>.ValueCollection.Enumerator enumerator = dictionary.Values.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				MasterPartyAbilityData current = enumerator.Current;
				if (current != null)
				{
					if (current.material_type_ == _powerId)
					{
						num = ((num >= current.material_volume_) ? num : current.material_volume_);
					}
				}
			}
		}
		return num;
	}
}
