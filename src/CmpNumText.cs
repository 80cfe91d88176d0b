/*
 * Shows a non-negative integer as a row of digit sprites, with one child GameObject per digit
 * position. SetNum reuses cached children keyed by digit index, creates new ones only when the
 * number has more digits than before, and hides the rest. Each digit's sprite is taken from a
 * color set chosen by font_.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 * @class CmpNumText
 */
public class CmpNumText : MonoBehaviour{

    /** 数値格納変数 */
    private int currentNum_;
    
    private Dictionary<int, GameObject> currentChild_;

	public float TEXT_WIDTH = 0.5f;		//! 数字１枚の大きさ
	public enum ALIGN
	{
		LEFT = 0,
		CENTER = 1,
		RIGHT = 2,
	}

	public ALIGN align_ = ALIGN.CENTER;	//! 位置
	public LayerAnchor font_ = LayerAnchor.NumGray;	//! フォント
    
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    
	public int GetNum()
	{
		return currentNum_;
	}
	
	public void SetNum(int _num)
	{
		if(_num < 0)
		{
			_num = 0;
		}
		
		currentNum_ = _num;
        
		if(currentChild_ == null)
		{
			currentChild_ = new Dictionary<int, GameObject>();
		}
		
		// Keys are always 0..Count-1 because children are only added at the next digit index, so
		// this loop can index by position. Children are never removed, only deactivated.
		for(int i=0; i<currentChild_.Count; ++i)
		{
			currentChild_[i].SetActive(false);
		}
		
		var txt = "" + _num;
        
		for(int i=0; i<txt.Length; ++i)
		{
			var txtStr = txt.Substring(i, 1);
            
			GameObject childObj;
			if(currentChild_.ContainsKey(i))
			{
				childObj = currentChild_[i];
			}
			else
			{
                // 子を生成
				childObj = new GameObject();
				childObj.AddComponent<SpriteRenderer>();
                
                childObj.transform.localScale = this.transform.localScale;
				childObj.transform.parent = this.transform;
                
				currentChild_[i] = childObj;
			}
            
			childObj.SetActive(true);
            
			// 位置調整
			Vector3 lp = Vector3.zero;
			
			float width = TEXT_WIDTH * childObj.transform.localScale.x;
			
			switch(align_)
			{
			case ALIGN.LEFT:	lp.x = i * width;	break;
			// Centering shifts the row back by half its span: with 3 digits and width 0.5,
			// positions are -0.5, 0 and 0.5. RIGHT puts the last digit at 0, and LEFT puts the
			// first digit at 0.
			case ALIGN.CENTER:	lp.x = i * width - (txt.Length -1) * width / 2.0f;	break;
			case ALIGN.RIGHT:	lp.x = i * width - (txt.Length -1) * width;	break;
			}
			childObj.transform.localPosition = lp;
			
			string fst = "";
			if(font_ == LayerAnchor.NumBlue)
			{
				fst = "blue";
			}
			else if(font_ == LayerAnchor.NumRed)
			{
				fst = "red";
			}
			else if(font_ == LayerAnchor.NumYellow)
			{
				fst = "yellow";
			}
			else if(font_ == LayerAnchor.WarNumCombo)
			{
				fst = "moji2_red";
			}
			else
			{
				fst = "gray";
			}
			
			// The sprite is looked up first by the color key and then by the digit character, for
			// example "red" then "7".
			Singleton<LayerManager>.instance.ChangeSprite(childObj, WarResourceLoader.GetInstance().spr_damage_number_[fst][txtStr], RCATEGORY.War, font_);
		}
	}

};
/**
 * EOF
 */
