/*
 * One reward entry with an icon and a count label, both found by child name under this object.
 * Each method looks the child up again if its field is still null, so SetType and SetValue work
 * even when called before this object's own Awake.
 */
using UnityEngine;

public class CmpWindowAwardPanel : MonoBehaviour {

    //　報酬ラベル.
    private UILabel labelValue_;

    //  報酬アイコン.
    private UISprite spriteIcon_;

	// Use this for initialization
	void Awake () {

        // Awake and Start repeat the same lookups; the null checks keep either from redoing work
        // the other has done.
        if (spriteIcon_ == null)
        {
            spriteIcon_ = gameObject.FindDeep("icon", true).GetComponent<UISprite>();
        }

        if (labelValue_ == null)
        {
            labelValue_ = gameObject.FindDeep("label_award_value", true).GetComponent<UILabel>();
        }
	}
	
	void Start () {
	    if (spriteIcon_ == null)
        {
            spriteIcon_ = gameObject.FindDeep("icon", true).GetComponent<UISprite>();
        }

        if (labelValue_ == null)
        {
            labelValue_ = gameObject.FindDeep("label_award_value", true).GetComponent<UILabel>();
        }
	}

    void Update()
    {
        
    }


    public void SetType( TYPE _type )
    {
        if (spriteIcon_ == null)
        {
            spriteIcon_ = gameObject.FindDeep("icon", true).GetComponent<UISprite>();
        }

        switch (_type)
        {
            // The sprite name is chosen by reward type; a value outside the three cases leaves the
            // current sprite.
            case TYPE.FOOD:
            {
                spriteIcon_.spriteName = "icon_parts2";
                break;
            }
            case TYPE.GOLD:
            {
                spriteIcon_.spriteName = "icon_parts3";
                break;
            }
            case TYPE.MATERIAL:
            {
                spriteIcon_.spriteName = "icon_parts7";
                break;
            }
        }
    }


    public void SetValue( int _value )
    {
        if (labelValue_ == null)
        {
            labelValue_ = gameObject.FindDeep("label_award_value", true).GetComponent<UILabel>();
        }
        
        // Shows the count with a "×" prefix, so 5 becomes "×5".
        labelValue_.text = "×" + _value;
    }


    public enum TYPE
    {
        FOOD,
        GOLD,
        MATERIAL,
    }

}
