/*
 * Loads the war scene's sprites, effects and face icons one after another, each step waiting on an
 * asset callback, and then switches the scene state to field creation. The shared UI sprite sets
 * load only on the first war, guarded by the static WarResourceLoader.isAssetLoad_ flag. The
 * background, the ability-change effect and the face images are each skipped when already cached.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 大戦シーン: 画像・エフェクトの読み込み
/// </summary>
public partial class CmpWarScene
{
	#region 読み込み
	/// <summary>
	/// 大戦で使う画像・エフェクト・顔アイコンを読み込み、陣地作成へ進む
	/// </summary>
	private IEnumerator _LoadResouce()
	{
		// 大戦の画像 (一度読めば次の大戦でも使う)
		if (!WarResourceLoader.isAssetLoad_)
		{
			// 数字・文字、枠の点、球体
			yield return base.StartCoroutine(this._LoadWarSprite(SpriteAsset.BUNDLE.war_ui,
				WarResourceLoader.LOAD_SPRITE_TYPE.SPR_DAMAGE_NUMBER,
				WarResourceLoader.LOAD_SPRITE_TYPE.SPR_PUTI,
				WarResourceLoader.LOAD_SPRITE_TYPE.SPR_WAR_BALL));
			// 種族・属性枠
			yield return base.StartCoroutine(this._LoadWarSprite(SpriteAsset.BUNDLE.war_field, WarResourceLoader.LOAD_SPRITE_TYPE.SPR_WAKU));
			// 属性
			yield return base.StartCoroutine(this._LoadWarSprite(SpriteAsset.BUNDLE.war_attribute, WarResourceLoader.LOAD_SPRITE_TYPE.SPR_UNIT_COLOR));
			// アビリティアイコン
			yield return base.StartCoroutine(this._LoadWarSprite(SpriteAsset.BUNDLE.war_ability, WarResourceLoader.LOAD_SPRITE_TYPE.SPR_ABILITY_ICON));
			// ボーナスターンの文字
			yield return base.StartCoroutine(this._LoadWarSprite(SpriteAsset.BUNDLE.hunt_notice_effect, WarResourceLoader.LOAD_SPRITE_TYPE.SPR_FEVER_UI));

			// 種族
			WarSpeciesAsset speciesAsset = null;
			WarSpeciesAsset.Load(WarSpeciesAsset.UseType.War, (WarSpeciesAsset _data) => {
				speciesAsset = _data;
			});
			// Polls once a frame until the load callback has handed over the species asset.
			while (speciesAsset == null)
			{
				yield return 0;
			}
			yield return base.StartCoroutine(WarResourceLoader.GetInstance().InitLoadSprite(WarResourceLoader.LOAD_SPRITE_TYPE.SPR_UNIT_SPECIES, speciesAsset));

			// Set only after every shared sprite set above has loaded, so later wars skip this
			// block.
			WarResourceLoader.isAssetLoad_ = true;
		}

		// 背景
		if (Singleton<ResourceLoader>.instance.GetSprite(RCATEGORY.War, "back002") == null)
		{
			// Loaded only when the background is missing from the resource cache. If the sprite
			// cannot be read, the bundle is still closed and nothing is cached.
			SpriteAsset backAsset = null;
			SpriteAsset.Load(SpriteAsset.BUNDLE.war_back_001, (SpriteAsset _data) => {
				backAsset = _data;
			});
			while (backAsset == null)
			{
				yield return 0;
			}
			if (backAsset.ReadSprite("back002"))
			{
				Singleton<ResourceLoader>.instance.AddSprite(RCATEGORY.War, "back002", backAsset.GetSprite("back002"));
			}
			backAsset.CloseBundle();
		}

		// アビリティ変化のエフェクト
		if (Singleton<ResourceLoader>.instance.GetPrefab(RCATEGORY.War, WarResourceLoader.EffectAbilityChnage) == null)
		{
			bool res = false;
			EffectAsset.Load(WarResourceLoader.EffectAbilityChnage, (EffectAsset _data) => {
				if (_data != null && _data.isSuccess())
				{
					Singleton<ResourceLoader>.instance.AddPrefab(RCATEGORY.War, WarResourceLoader.EffectAbilityChnage, _data.GetEffect());
				}
				// Set even when the load fails, so the wait ends. A failed effect stays uncached
				// and is tried again the next time this runs.
				res = true;
			});
			while (!res)
			{
				yield return 0;
			}
		}

		// 顔アイコン (自分のリーダー・相手)
		yield return base.StartCoroutine(this._LoadIconSprite(WarData.GetUnitImageName(this.GetLeaderUnitId())));
		// The leader and enemy icons go through the same check, so an image shared by both is
		// loaded once.
		yield return base.StartCoroutine(this._LoadIconSprite(this.enemyData_.imageName_));

		// 出撃するユニットの顔 (CmpWarUnit が画像名で引く。大戦を出るたびに WarResourceLoader.Clear で捨てる)
		foreach (WarUnitData unit in this.deckList_[0])
		{
			// Only the first deck's units get faces; a repeated image name is skipped inside
			// _LoadUnitFaceSprite.
			yield return base.StartCoroutine(this._LoadUnitFaceSprite(unit.data_.master_.imgName_));
		}

		// コンボボーナスとボーナスターン看板の数字・文字
		if (this.combo_effect_ != null)
		{
			yield return base.StartCoroutine(this.combo_effect_.Load());
		}
		if (this.signboard_fever_ != null)
		{
			yield return base.StartCoroutine(this.signboard_fever_.Load());
		}

		// Reached only after every load above has finished.
		this.SetState(CmpWarScene.STATE.CREATE_FIELD);
	}

	/// <summary>
	/// スプライトアセットを読み込んで大戦の画像を取り出す
	/// </summary>
	private IEnumerator _LoadWarSprite(SpriteAsset.BUNDLE _bundle, params WarResourceLoader.LOAD_SPRITE_TYPE[] _types)
	{
		SpriteAsset spriteAsset = null;
		SpriteAsset.Load(_bundle, (SpriteAsset _data) => {
			spriteAsset = _data;
		});
		// Waits until the callback supplies the asset. Every requested sprite type is then taken
		// from that one bundle before it is closed.
		while (spriteAsset == null)
		{
			yield return 0;
		}
		foreach (WarResourceLoader.LOAD_SPRITE_TYPE type in _types)
		{
			WarResourceLoader.GetInstance().InitLoadSprite(type, spriteAsset);
		}
		spriteAsset.CloseBundle();
	}

	/// <summary>
	/// 顔アイコンを読み込んで WarData に登録する (登録済みならそのまま)
	/// </summary>
	private IEnumerator _LoadIconSprite(string _imgName)
	{
		// An empty name, or an icon WarData already holds, ends the load at once.
		if (string.IsNullOrEmpty(_imgName) || WarData.GetInstance().IsExistIconSprite(_imgName))
		{
			yield break;
		}
		bool res = false;
		UnitAsset.Load(_imgName, (UnitAsset _data) => {
			if (_data.isSuccess())
			{
				_data.ReadIconSprite();
				_data.CloseBundle();
				// Registered under the asset's own image name.
				WarData.GetInstance().AddIconSprite(_data.ImgName, _data.GetIconSprite());
			}
			res = true;
		});
		while (!res)
		{
			yield return 0;
		}
	}

	/// <summary>
	/// ユニットの大戦用の顔を読み込んで WarResourceLoader に登録する (登録済みならそのまま)
	/// </summary>
	private IEnumerator _LoadUnitFaceSprite(string _imgName)
	{
		Dictionary<string, Sprite> faces = WarResourceLoader.GetInstance().spr_unit_face_;
		if (string.IsNullOrEmpty(_imgName) || faces.ContainsKey(_imgName))
		{
			yield break;
		}
		bool res = false;
		UnitAsset.Load(_imgName, (UnitAsset _data) => {
			// A failed load still stores null under the name, so the key exists and later calls
			// skip this image instead of loading it again.
			faces[_imgName] = (_data.isSuccess() && _data.ReadWarSprite()) ? _data.GetWarSprite() : null;
			_data.CloseBundle();
			res = true;
		});
		while (!res)
		{
			yield return 0;
		}
	}
	#endregion
}
