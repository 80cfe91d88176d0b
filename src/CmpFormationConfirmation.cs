/*
 * Backs a confirmation panel for a hunting destination. CheckScreen does one-time layout once the
 * panel is active. SetPlaceName fits a place name into a label, cutting it with an ellipsis. Party
 * numbers are read and written through SaveDataManager, and the back tap goes to
 * backButton_delegate_, which must be set before it is tapped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CmpFormationConfirmation : MonoBehaviour
{
    public delegate void BackButton();
    public delegate void GoButton(int _party);

    public CmpFormationConfirmation.GoButton goButton_delegate_;
    public CmpFormationConfirmation.BackButton backButton_delegate_;
    public GameObject panel_Hunting_;
    public BoxCollider collider_goHunting_;
    protected UISprite sprite_goHunting_;
    protected UIButton button_goHunting_;
    private bool checkScreen_;

    /// <summary>
    /// Returns false while the hunting panel is inactive in the hierarchy. The first active call
    /// caches the sprite and button on the collider's object and moves the "Scroll View" child to
    /// (0, 15, 0). checkScreen_ stops that from running again.
    /// </summary>
    public bool CheckScreen()
    {
        if (!this.panel_Hunting_.activeInHierarchy)
        {
            return false;
        }
        if (!this.checkScreen_)
        {
            if (this.collider_goHunting_ != null)
            {
                this.sprite_goHunting_ = this.collider_goHunting_.GetComponent<UISprite>();
                this.button_goHunting_ = this.collider_goHunting_.GetComponent<UIButton>();
            }
            Transform scrollView = base.transform.FindChild("Scroll View");
            Vector3 localPosition = new Vector3(0f, 15f, 0f);
            scrollView.localPosition = localPosition;
            this.checkScreen_ = true;
        }
        return true;
    }

    public void SetPlaceName(string _placeName)
    {
        UILabel label = base.transform.FindChild("Hunting/PlaceFrame/Text").GetComponent<UILabel>();
        float width = 0f;
        int fontSize = label.fontSize;
        string sourceName = _placeName;
        string arrowTag = "[ff9900]>[-]";
        Vector2 arrowSize = this.fontSizeCheck(fontSize, ">");
        float arrowWidth = arrowSize.x;
        _placeName = string.Empty;
        // Measures each visible character in turn. The arrow markup is copied whole and counts as
        // the width of one ">", and i jumps so the loop's increment lands just past it.
        for (int i = 0; i < sourceName.Length; i++)
        {
            TraceLogUtility.Log(sourceName[i] + "->" + width);
            string rest = sourceName.Remove(0, i);
            if (rest.IndexOf(arrowTag) == 0)
            {
                i += arrowTag.Length - 1;
                width += arrowWidth;
                _placeName += arrowTag;
            }
            else
            {
                width += this.fontSizeCheck(fontSize, sourceName[i].ToString()).x;
                // Once the running width reaches the label width, the last kept character becomes
                // an ellipsis and the rest is dropped. For example, with a 200-wide label and
                // 30-wide glyphs, the seventh character reaches 210, which leaves five characters
                // and "…".
                if (width >= label.width)
                {
                    _placeName = _placeName.Remove(_placeName.Length - 1, 1);
                    _placeName += "…";
                    break;
                }
                _placeName += sourceName[i].ToString();
            }
        }
        label.text = _placeName;
    }

    /// <summary>
    /// Measures with a new GUIStyle that only sets the font size, not with the label's own font.
    /// </summary>
    private Vector2 fontSizeCheck(int _fontSize, string _text)
    {
        return new GUIStyle
        {
            fontSize = _fontSize
        }.CalcSize(new GUIContent(_text));
    }

    protected void SetPartyNumber(SaveData.SD_INT _savdData, int _party)
    {
        SaveDataManager.GetInstance().Set(_savdData, _party);
    }

    /// <summary>
    /// Returns 0 when nothing is saved under the key.
    /// </summary>
    protected int GetPartyNumber(SaveData.SD_INT _saveData)
    {
        return SaveDataManager.GetInstance().Get(_saveData, 0);
    }

    public void TapBackButton()
    {
        this.backButton_delegate_();
    }
}
