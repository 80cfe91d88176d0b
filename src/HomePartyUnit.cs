/*
 * Plain holder pairing one card GameObject with its unit sprite, both frame sprites and the unit
 * data, built in the party scroll view's SetData.
 */
using UnityEngine;

//HomePartyScrollViewで使うクラス

public class HomePartyUnit
{
    public GameObject parentObj_;
    public UI2DSprite uiSprite_;
    public UI2DSprite uiPiece_;
    public UI2DSprite uiPiece2_;
    public AllInOneUnitData data_;

    public HomePartyUnit(GameObject _obj, UI2DSprite _uiSprite, UI2DSprite _uiPiece, UI2DSprite _uiPiece2, AllInOneUnitData _data)
    {
        parentObj_ = _obj;
        uiSprite_ = _uiSprite;
        uiPiece_ = _uiPiece;
        uiPiece2_ = _uiPiece2;
        data_ = _data;
    }
}
