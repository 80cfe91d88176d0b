/*
 * Cycles the display mode of a unit scroll view on each tap and applies it. OnTap picks the next
 * Mode. Change stores that mode, tells tapChangeDelegate_, updates every list item and swaps the
 * category sprite.
 */
using UnityEngine;

public class CmpUnitScrollViewChange : MonoBehaviour {
	public enum Mode{
		Name,
		Lv,
		Type,
		Species,
		Attribute,
	}
	public GameObject scrollView_;
	public CmpUnitScrollView cmpScrollView_;
	public UISprite sprite_current_;
	public delegate void TapChange( Mode _mode);
	public TapChange tapChangeDelegate_;
	bool isDictionary_;
	// Use this for initialization
	void Start () {
		string curScene = Application.loadedLevelName;
		// isDictionary_ is true only when the loaded scene is named UnitDictionaryScene. It
		// switches OnTap to the shorter cycle.
		if( "UnitDictionaryScene".CompareTo( curScene) == 0){
			isDictionary_ = true;
		}else{
			isDictionary_ = false;
		}
	}
	
	public Mode currentMode_;
	public void OnTap(){
		Mode newMode = Mode.Name;
		if( !isDictionary_){
			// The normal cycle is Name, Lv, Type, Species, Attribute, then back to Name.
			switch( currentMode_){
				case Mode.Name:
					newMode = Mode.Lv;
					break;
				case Mode.Lv:
					newMode = Mode.Type;
					break;
				case Mode.Type:
					newMode = Mode.Species;
					break;
				case Mode.Species:
					newMode = Mode.Attribute;
					break;
				case Mode.Attribute:
					newMode = Mode.Name;
					break;
			}
		}else{
			// The dictionary cycle is Name, Type, Species, then back to Name. A current mode of Lv
			// or Attribute has no case here, so it falls back to the initial Name.
			switch( currentMode_){
				case Mode.Name:
					newMode = Mode.Type;
					break;
				case Mode.Type:
					newMode = Mode.Species;
					break;
				case Mode.Species:
					newMode = Mode.Name;
					break;
			}
		}
		
		Change( newMode);
	}
	
	public void Change( Mode _mode){
		currentMode_ = _mode;
		if( tapChangeDelegate_ != null){
			tapChangeDelegate_( currentMode_);
		}
		CmpUnitItem[] items = scrollView_.GetComponentsInChildren<CmpUnitItem>();
		foreach( var it in cmpScrollView_.GetItemList()){
			it.Change( currentMode_);
		}
		// The sprite name is this prefix plus a suffix for each mode. For example, Species gives
		// ab_category_race. MakePixelPerfect then sets the sprite to its native size.
		string spriteName_ = "ab_category_";
		switch( currentMode_){
			case Mode.Name:
				spriteName_ += "name";
				break;
			case Mode.Lv:
				spriteName_ += "level";
				break;
			case Mode.Type:
				spriteName_ += "type";
				break;
			case Mode.Species:
				spriteName_ += "race";
				break;
			case Mode.Attribute:
				spriteName_ += "color";
				break;
		}
		sprite_current_.spriteName = spriteName_;
		sprite_current_.MakePixelPerfect();
		
	}
}
