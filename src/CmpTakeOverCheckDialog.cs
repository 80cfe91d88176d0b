/*
 * Fills a take-over confirmation dialog with another user's name, leader level and mercenary
 * level. It also loads that user's leader icon through a coroutine. SetCheckData clears the icon,
 * and ReadIcon later hands the loaded sprite and its id to a callback; SetIconSprite can then
 * display it.
 */
using UnityEngine;
using System.Collections;
using System;

public class CmpTakeOverCheckDialog : CmpUIDialog
{
    public UI2DSprite iconUiSprite_;
    public UILabel unitLevelLabel_;
    public UILabel unitNameLabel_;
    public UILabel mercenaryLievelLabel_;

	#region 関数
	override protected void OnDestroy()
    {
        base.OnDestroy();

        this.iconUiSprite_ = null;
        this.unitLevelLabel_ = null;
        this.unitNameLabel_ = null;
        this.mercenaryLievelLabel_ = null;
    }

	override protected void Awake()
    {
        base.Awake();
    }

    protected override void ViewSetup()
    {
        base.ViewSetup();
    }

    /// <summary>
    /// Labels are updated only for non-null data, but the icon is cleared in every case.
    /// </summary>
    public void SetCheckData(API.TakeOverCheckData _checkData)
    {
        if(_checkData != null)
        {
            unitNameLabel_.text = _checkData.user_name_;
            unitLevelLabel_.text = String.Format("Lv{0}", _checkData.leader_level_);
            mercenaryLievelLabel_.text = String.Format("傭兵団Lv{0}", _checkData.mercenary_level_);
        }

        if(iconUiSprite_)
        {
            iconUiSprite_.sprite2D = null;
        }

        return;
    }

    public void SetIconSprite(Sprite _iconSprite)
    {
        if (iconUiSprite_)
        {
            iconUiSprite_.sprite2D = _iconSprite;
        }

        return;
    }

    /// <summary>
    /// Looks up the unit asset by leader_image_id_ and polls until the load callback fires. On
    /// success it extracts the icon sprite and closes the bundle. Otherwise the callback still
    /// runs, but with a null sprite. With null data it returns before invoking the callback at all.
    /// </summary>
    public IEnumerator ReadIcon(API.TakeOverCheckData _checkData, Action<string,Sprite> _callback)
    {
        yield return 0;

        if (_checkData == null)
        {
            yield break;
        }

        string iconName = _checkData.leader_image_id_;
        Sprite getUnitSprite = null;

        bool ret = false;

        UnitAsset unitAsset = null;

        UnitAsset.Load(iconName, _data =>
        {
            if (_data.isSuccess() == true)
            {
                unitAsset = _data;
            }
            ret = true;
        });

        while (!ret)
        {
            yield return 0;
        }

        if (unitAsset != null)
        {
            unitAsset.ReadIconSprite();
            getUnitSprite = unitAsset.GetIconSprite();
            unitAsset.CloseBundle();
        }

        yield return 0;

        if (_callback != null)
        {
            _callback.Invoke(iconName,getUnitSprite);
        }

        yield break;
    }
    #endregion 関数
}
