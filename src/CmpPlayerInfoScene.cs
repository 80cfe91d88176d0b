/*
 * Shows the player's profile screen by chaining three server requests (own units, material power,
 * title id), then loading unit images and the option asset, and finally handing everything to the
 * info window. `_Load` drives the sequence. Each request coroutine starts the next one from its
 * success callback, and `_Load` polls a shared counter until all three have reported.
 * `SetUnitData` must run before `_LoadAssets`, because the asset step reads `playerUnit_` and
 * `leaderUnit_` to pick image names. On any request failure an error dialog is shown, and a
 * positive answer restarts only that request with the same continuation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// プレイヤー情報シーン追加
/// </summary>
public class CmpPlayerInfoScene : CmpBaseScene
{
	public CmpUnitInfoWindow					cmpInfoWindow_;

	private UnitOptionAsset						optionAsset_;
	private UnitAsset							playerAsset_;
	private AllInOneUnitData					playerUnit_;
	private UnitAsset							leaderAsset_;
	private AllInOneUnitData					leaderUnit_;
	private Dictionary<int ,int>				playerMaterialPower_;
	private int									titleId_;
	private int									totalAtk_;
	private int									totalDef_;

	/**
	 * @brief Awake
	 */
	public override void _Awake()
	{}

	/**
	 * @brief OnDestroy
	 */
	public override void _OnDestroy ()
	{}

	/**
	 * @brief Start
	 */
	public override void _Start ()
	{
		StartCoroutine( _Load() );

		PlaySceneBGM( 1f );
	}

	/**
	 * @brief Update
	 */
	public override void _Update ()
	{}

	/**
	 * @brief 情報取得完了を待つ
	 */
	public delegate void LoadEnd();

	/**
	 * @brief 情報取得 管理
	 */
	private IEnumerator _Load()
	{
		ShowLoadingDialog();
		// Each success callback bumps `res` after starting the next request, so `res` reaches 3
		// only once player, material power and title have all succeeded, in that order.
		yield return 0;
		int res = 0;

		StartCoroutine( _LoadPlayer( () =>
		{
			StartCoroutine( _LoadMaterialPower( () =>
			{
				StartCoroutine( _GetTitleId( () =>
				{
					res++;
				}));
				res++;
			}));
			res++;
		}));

		while ( res < 3 )
		{
			yield return 0;
		}

		// Assets are loaded after the wait because the image names come from the units that
		// `SetUnitData` picked.
		yield return StartCoroutine( _LoadAssets() );

		cmpInfoWindow_.gameObject.SetActive( true );
		cmpInfoWindow_.SetUnitOptionAsset( optionAsset_ );
		cmpInfoWindow_.SetData( playerUnit_, playerAsset_, leaderUnit_, leaderAsset_, totalAtk_, totalDef_, playerMaterialPower_, titleId_  );

		yield return 0;
		DismissLoadingDialgog( null );
		cmpInfoWindow_.UpdateTab( "player_war" );
	}

	/**
	 * @brief 自分の情報取得
	 */
	private IEnumerator _LoadPlayer( LoadEnd _load )
	{
		yield return 0;
		Singleton<API.Connector>.instance.GetUnitList_server(( API.Response _res ) =>
		{
			if ( _res.isSuccess() )
			{
				SetUnitData(AllInOneUnitData.Parse( _res.ReadUnits(true) ));
				_load();
			}
			else
			{
				DismissLoadingDialgog( null );
				Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), ( Dialog.DialogButtonType _type ) =>
				{
					if ( _type == Dialog.DialogButtonType.Positive )
					{
						ShowLoadingDialog();
						// Retrying passes the same `_load` continuation, so a retried request
						// still resumes the chain. Any other button starts no retry.
						StartCoroutine( _LoadPlayer( _load ));
					}
				}, false);
			}
		});
	}

	/**
	 * @brief オプション、ユニット画像 読み込み
	 */
	private IEnumerator _LoadAssets()
	{
		// Counts three completions: player image, leader image (or its skip) and option asset. A
		// branch that loads nothing still increments, so the wait below always targets 3.
		int res = 0;
		string	playerImgName = string.Empty;
		if (playerUnit_ != null)
		{
			string imgName = playerUnit_.master_.imgName_;
			playerImgName = imgName;
			UnitAsset.Load (imgName, (UnitAsset _data) => 
			{
				if( _data.isSuccess() )
				{
					_data.ReadFrontSprite();
					_data.CloseBundle();
					playerAsset_ = _data;
				}
				res++;
			});
		}
		else
		{
			res++;
		}
		
		bool sameImg = false;
		if (leaderUnit_ != null)
		{
			string imgName = leaderUnit_.master_.imgName_;
			// When leader and player share an image, the leader load is skipped and the player's
			// asset is reused after the wait, once `playerAsset_` has been set.
			if ( playerImgName == imgName )
			{
				sameImg = true;
				res++;
			}
			else
			{
				UnitAsset.Load( imgName, (UnitAsset _data) =>
				{
					if( _data.isSuccess() )
					{
						_data.ReadFrontSprite();
						_data.CloseBundle();
						leaderAsset_ = _data;
					}
					
					res++;
				});
			}
		}
		else
		{
			res++;
		}
		UnitOptionAsset.Load( (UnitOptionAsset _data) => 
		{
			optionAsset_ = _data;
			res++; 
		}, true);

		while( res < 3 )
		{
			yield return 0;
		}
		
		if (sameImg)
		{
			 leaderAsset_ = playerAsset_;
		}
	}

	/**
	 * @brief 称号情報取得
	 */
	private IEnumerator _GetTitleId( LoadEnd _load )
	{
		yield return 0;
		Singleton<API.Connector>.instance.GetMyTitle ( ( API.Response _res) =>
		{
			if( _res.isSuccess() )
			{
				titleId_ = _res.json_.GetInt( "title_id" );
				_load();
				DismissLoadingDialgog( null );
			}
			else
			{
				Singleton<API.Connector>.instance.LaunchError( _res, GameObject.Find("UI Root"), ( Dialog.DialogButtonType _type ) =>
				{
					if( _type == Dialog.DialogButtonType.Positive )
					{
						ShowLoadingDialog();
						StartCoroutine( _GetTitleId( _load ) );
					}
				}, false);
			}
		});
	}

	/**
	 * @brief 素材使用可能ランク 情報取得
	 */
	private IEnumerator _LoadMaterialPower( LoadEnd _load )
	{
		yield return 0;
		Singleton<API.Connector>.instance.GetPlayerMaterialPower( ( API.Response _res ) => 
		{
			if ( _res.isSuccess() )
			{
				playerMaterialPower_ = _res.ReadMaterialPowers();
				_load();
			}
			else
			{
				DismissLoadingDialgog( null );
				Singleton<API.Connector>.instance.LaunchError( _res, GameObject.Find("UI Root"), ( Dialog.DialogButtonType _type ) =>
				{
					if ( _type == Dialog.DialogButtonType.Positive )
					{
						ShowLoadingDialog();
						StartCoroutine( _LoadMaterialPower ( _load ));
					}
				}, false);
			}
		});
	}

	/// <summary>
	/// Picks the unit whose `IsPlayer()` is true as the player. Among the other units, one whose
	/// `partyId_` equals `FriendlyOwnunitId` becomes leader, otherwise the first non-player unit is
	/// kept.
	/// </summary>
	private void SetUnitData(AllInOneUnitData[] _allUnits)
	{
		totalAtk_ = 0;
		totalDef_ = 0;
		for (int i = 0; i < _allUnits.Length; i++)
		{
			if (_allUnits[i].IsPlayer())
			{
				playerUnit_ = _allUnits[i];
			}
			else
			{
				if (Singleton<UserDataManager>.instance.FriendlyOwnunitId == _allUnits[i].partyId_)
				{
					leaderUnit_ = _allUnits[i];
				}
				else if (leaderUnit_ == null)
				{
					leaderUnit_ = _allUnits[i];
				}
				
				// Only non-player units add to the totals. Example: units with atk 10/int 5 and
				// atk 20/int 0 give `totalAtk_` 35.
				totalAtk_ += (_allUnits[i].atk_ + _allUnits[i].int_);
				totalDef_ += _allUnits[i].def_;
			}
		}
	}
}
