/*
 * Shows one card of an evolution view for an EvolutionCardItem. SetItem must run first, because
 * SetOption, SetEvolutionType and SetText all read item_. SetOption and SetUnit then place the
 * rarity koma and the unit image. SetEvolutionType settles the card's final type, and that type
 * drives the frame sprite, the black mask, the name label and the condition labels. After SetUnit,
 * Update fades the unit image in, and a click passes this card to clickDelegate_.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 進化カードコンポーネント.
/// </summary>
public class CmpEvolutionUnitCard : MonoBehaviour
{

	#region Inspecter

	public Transform leftAnchor_;
	public Transform rightAnchor_;
	public UISprite   frameSprite_;
	public UI2DSprite koma1Sprite_;
	public UI2DSprite koma2Sprite_;
	public UI2DSprite unitSprite_;
	public UILabel nameLabel_;
	public UILabel case1Label_;
	public UILabel case2Label_;
	public UILabel case3Label_;

	#endregion Inspecter

	/// <summary>
	/// Click callback signature; OnClick passes the card that was clicked.
	/// </summary>
	public delegate void OnClickCard( CmpEvolutionUnitCard _card );
	/// <summary>
	/// Fade state: Idle does nothing, Anim advances the fade each frame, and Finish keeps the last
	/// alpha.
	/// </summary>
	private enum State : int{
		Idle = 0,
		Anim,
		Finish,
	}

	public static readonly int Width = 460;
	public static readonly int Height = 220;
	/// <summary>
	/// Condition line format of name, then current count, then required count; for example name, 3
	/// and 5 give "name 3/5".
	/// </summary>
	public static readonly string ConditionTemplete = "{0} {1}/{2}";
	
	/// <summary>
	/// Front sprite from the last SetUnit call with a non-null asset.
	/// </summary>
	private Sprite unitImgSprite_ = null;

	public OnClickCard clickDelegate_ = null;

	/// <summary>
	/// Bound by SetItem; most set methods dereference it without a null check.
	/// </summary>
	private EvolutionCardItem item_ = null;
	/// <summary> 個人進化か超進化カードかを判定する </summary>
	public Evolution.EvolutionType type_ { get; private set; }

	public EvolutionCardItem Item{
		get{return item_;}
	}

	private State state_ = State.Idle;
	/// <summary>
	/// Fade progress from 0 to 90, advanced by Update only while state_ is Anim.
	/// </summary>
	private float animCounter_ = 0f;

	#region MonoBehaviour functions
	
	/// <summary>
	/// Drops every inspector, delegate and item reference when the card is destroyed.
	/// </summary>
	void OnDestroy()
	{
		leftAnchor_ = null;
		rightAnchor_ = null;
		frameSprite_ = null;
		koma1Sprite_ = null;
		koma2Sprite_ = null;
		unitSprite_ = null;
		nameLabel_ = null;
		case1Label_ = null;
		case2Label_ = null;
		case3Label_ = null;
		clickDelegate_ = null;
		item_ = null;
	}

	void Awake()
	{
	}
	
	void Start () 
	{
		state_ = State.Idle;
	}
	
	void Update () 
	{
		switch(state_)
		{
		case State.Idle:
			break;
		case State.Anim:
			// The counter grows 80 per second, so it passes 90 after about 1.125 seconds and is
			// clamped there. State changes to Finish, but the alpha below is still applied once
			// more for the clamped value.
			animCounter_ += Time.deltaTime*80;
			if(90f<animCounter_)
			{
				animCounter_ = 90f;
				state_ = State.Finish;
			}
			// The alpha is derived from the counter through CommonUtility and written to the unit
			// sprite only.
			float alpha = CommonUtility.MySin( CommonUtility.Ragian(animCounter_) );
			SetUnitColor(alpha);
			break;
		case State.Finish:break;
		}
	}
	
	#endregion MonoBehaviour functions

	#region Set functions

	/// <summary>データセット</summary>
	public void SetItem( EvolutionCardItem _item )
	{
		item_ = _item;
		// Back-link so the item can reach the card that shows it.
		item_.cmpCard_ = this;
	}
	/// <summary>ユニットアドオン舞踏をセット</summary>
	public void SetOption( UnitOptionAsset _asset )
	{
		if( _asset!=null )
		{
			// The target unit's rarity picks the slot: SR, SSR and LE go to koma2Sprite_, and any
			// other rarity goes to koma1Sprite_.
			UnitParam.UNIT_RARITY rarity = item_.targetUnit_.master_.rarity_;
			Sprite sp = _asset.GetUnitKoma( rarity );
			switch( rarity )
			{
			case UnitParam.UNIT_RARITY.SR:
			case UnitParam.UNIT_RARITY.SSR:
			case UnitParam.UNIT_RARITY.LE:
				if( koma2Sprite_)
				{
					//画像を割り当てる
					koma2Sprite_.sprite2D = sp;
				}
				break;
				
			default:
				if( koma1Sprite_)
				{
					//画像を割り当てる
					koma1Sprite_.sprite2D = sp;
				}
				break;
			}
		}
	}
	/// <summary>ユニットの画像をセット</summary>
	public void SetUnit( UnitAsset _asset )
	{
		// A null asset keeps the current image, but the fade below still restarts from
		// transparent.
		if( _asset!=null )
		{
			Sprite sp = _asset.GetFrontSprite();
			unitImgSprite_ = sp;
			if(unitSprite_)
			{
				unitSprite_.sprite2D = unitImgSprite_;
			}
		}
		
		//透明度をセット
		SetUnitColor( 0f );
		
		//透明度切り替え
		animCounter_ = 0f;
		state_ = State.Anim;
	}
	/// <summary>
	/// Starts from the given type, which is kept for Current or when there is no back item.
	/// Otherwise it becomes Versed when the item has a classLog_ and the current unit is a player.
	/// It becomes Possible when the back item's target is the current unit and
	/// EvolutionCheck(current, target) passes. It also becomes Possible when the current unit is a
	/// player and EvolutionCheck(back target, target) passes. Failing all of these, the given type
	/// stays.
	/// </summary>
	public void SetEvolutionType( Evolution.EvolutionType _type )
	{
		type_ = _type;
		
		if( item_!=null && item_.backItem_!=null && _type!=Evolution.EvolutionType.Current )
		{
			EvolutionCardItem backItem = item_.backItem_;
			if( Item.classLog_!=null && Item.currentUnit_.IsPlayer() )
			{
				type_ = Evolution.EvolutionType.Versed;
			}
			else if( backItem.targetUnit_.master_.id_ == item_.currentUnit_.master_.id_ )
			{
				if( CmpUnitEvolutionWindow.EvolutionCheck( item_.currentUnit_, Item.targetUnit_ ) )
				{
					type_ = Evolution.EvolutionType.Possible;
				}
			}
			else if( Item.currentUnit_.IsPlayer() && CmpUnitEvolutionWindow.EvolutionCheck( backItem.targetUnit_, Item.targetUnit_ ) )
			{
				type_ = Evolution.EvolutionType.Possible;
			}
		}
		
		//枠の色を変える
		SetFrameColor(type_);
		
		//テキストをセットする
		SetText();
	}

	/// <summary>
	/// Any type not listed keeps "upd_frame4". The same name goes to the normal, pressed and hover
	/// button sprites, so pressing does not swap the frame.
	/// </summary>
	private void SetFrameColor( Evolution.EvolutionType _type )
	{
		string frameName = "upd_frame4";
		switch(_type)
		{
		case Evolution.EvolutionType.Current:frameName = "upd_frame1";break;
		case Evolution.EvolutionType.Versed:frameName = "upd_frame2";break;
		case Evolution.EvolutionType.Possible:frameName = "upd_frame3";break;
		case Evolution.EvolutionType.NotOpen:frameName = "upd_frame4";break;
		case Evolution.EvolutionType.Close:frameName = "upd_frame5";break;
		}
		if(frameSprite_)
		{
			frameSprite_.spriteName = frameName;
			UIButton button = frameSprite_.GetComponent<UIButton>();
			if(button)
			{
				button.normalSprite = frameName;
				button.pressedSprite = frameName;
				button.hoverSprite = frameName;
			}
		}
		
		// Reads the type_ field, which SetEvolutionType has just set to the same value as _type;
		// NotOpen and Close cards are drawn black.
		if(type_ == Evolution.EvolutionType.NotOpen||type_ == Evolution.EvolutionType.Close)
		{
			SetUnitColorMask();
		}
	}
	
	/// <summary>
	/// Builds the name suffix from the card type. Current uses the current level, and Versed uses
	/// the target level or "Lv100". Possible uses the target level, or "Lv1" when it is 0, and
	/// every other type gets "Lv-". The method then fills the back-unit label and the condition
	/// labels.
	/// </summary>
	private void SetText()
	{
		//名前
		if(nameLabel_)
		{
			string name = item_.targetUnit_.master_.subSpecies_.name_;
			if(type_==Evolution.EvolutionType.Current)
			{
				name = string.Format("{0} Lv{1}",name,Item.currentUnit_.lv_);
			}
			else if(type_==Evolution.EvolutionType.Versed)
			{
				if( item_.currentUnit_.IsPlayer() )
				{
					if(0<Item.targetUnit_.lv_)
					{
						name = string.Format("{0} Lv{1}",name,item_.targetUnit_.lv_);
					}
					else
					{
						name = string.Format("{0} Lv100", name);
					}
				}
				else
				{
					name = string.Format("{0} Lv100", name);
				}
			}
			else if(type_==Evolution.EvolutionType.Possible)
			{
				if(0<Item.targetUnit_.lv_)
				{
					name = string.Format("{0} Lv{1}",name,Item.targetUnit_.lv_);
				}
				else
				{
					name = string.Format("{0} Lv1", name);
				}
			}
			else
			{
				name = string.Format("{0} Lv-",name);
			}
			nameLabel_.text = name;
		}
		
		// Counts labels used before the conditions. It is 1 once the back-unit line is written, so
		// the first condition goes to case2Label_ and the second to case3Label_.
		int counter = 0;
		EvolutionCardItem backItem = item_.backItem_;
		if( backItem==null )
		{
			//バックアイテムがないのははじめの姿
			case1Label_.text = "はじめの姿";
		}
		else
		{
			UnitParam.EvolutionData ed = item_.evolutionData_;
			
			// The back unit's name with "Lv100" is shown when the back item evolves into this
			// item's current unit, or when the card is Current or Versed; otherwise the line is
			// masked.
			if( (backItem!=null&&backItem.targetUnit_.master_.id_ == item_.currentUnit_.master_.id_)||(type_==Evolution.EvolutionType.Current || type_ ==Evolution.EvolutionType.Versed)  )
			{
				if(case1Label_)
				{
					string name = backItem.targetUnit_.master_.subSpecies_.name_;
					string lv = "Lv100";
					case1Label_.text = string.Format("{0} {1}",name,lv) ;
					counter++;
				}
			}
			else
			{
				case1Label_.text = string.Format("{0} {1}","■■■■",string.Empty) ;
				counter++;
			}
			
			
			for( int i=0;i<ed.conditionList_.Count;i++)
			{
				UnitParam.EvolutionData.Condition con = ed.conditionList_[i];
				if( con == null ) continue;
				
				int volume = 0;
				// Progress counts are read from the current unit's log only when IsToEvolution is
				// true; otherwise volume stays 0.
				bool isTo = item_.IsToEvolution();
				if( isTo )
				{
					UnitParam.UnitLog log = item_.currentUnit_.log_;
					if( log!=null )
					{
						if( con.type_==UnitParam.EvolutionData.Type.Hunt )
						{
							volume = log.count_hunting_;
						}
						else if( con.type_ == UnitParam.EvolutionData.Type.Power)
						{
							// A Power count is looked up by condition id; a missing id counts as
							// 0.
							if(log.count_power_.ContainsKey(con.id_))
							{
								volume = log.count_power_[con.id_];
							}
						}
					}
					else
					{
						volume = 0;
						TraceLogUtility.WarningLog( "CmpEvolutionUnitCard#SetText Log=null" );
					}
				}

				// Conditions whose index lands above 2 are not shown, since the overload writes
				// only to labels 0 to 2.
				SetText( counter+i, con, volume, isTo );
			}
		}
	}
	/// <summary>
	/// Formats one condition line and writes it to the label chosen by _index (0 to 2); any other
	/// index writes nothing.
	/// </summary>
	private void SetText( int _index,UnitParam.EvolutionData.Condition _condition,int _volume, bool _isTo )
	{
		UnitParam.EvolutionData.Type type = _condition.type_;
		string text = string.Empty;
		
		// Loads the power name table lazily on first use.
		Dictionary<int,string> dicPower = MasterMaterialData.TABLE_POWER;
		if(dicPower==null)
		{
			MasterMaterialData.LoadTable();
			dicPower = MasterMaterialData.TABLE_POWER;
		}
		string name = string.Empty;
		if(type == UnitParam.EvolutionData.Type.Power)
		{
			// The condition id must be a key of TABLE_POWER, because the Dictionary indexer throws
			// KeyNotFoundException otherwise.
			name = dicPower[_condition.id_];
		}
		else
		{
			//狩りに参加
			name = "狩りに参加";
		}
		string max = _condition.volume_.ToString();
		
		// Current and Versed cards show the condition as met, for example "name 5/5".
		if(type_ == Evolution.EvolutionType.Current||type_ == Evolution.EvolutionType.Versed)
		{
			text = string.Format(ConditionTemplete,name,max,max);
		}
		else if((type_ == Evolution.EvolutionType.Possible||type_ == Evolution.EvolutionType.NotOpen) && 0<_volume && _isTo)
		{
			text = string.Format(ConditionTemplete,name,_volume,max);
			TraceLogUtility.Log("_volume=" + _volume + " max=" + max + " name=" + name + " type=" + type);
		}
		else if(type_ == Evolution.EvolutionType.Close)
		{
			text = string.Format(ConditionTemplete,"■■■■","■","■");
		}
		else if( Item!=null&&Item.backItem_!=null&&Item.backItem_.targetUnit_!=null && Item.IsToEvolution()==false )
		{
			//未解放かつは超進化
			text = string.Format(ConditionTemplete,"■■■■","■","■");
		}
		else
		{
			// Fallback: masked name with a zero count against the real requirement, such as "■■■■
			// 0/5".
			text = string.Format(ConditionTemplete,"■■■■",0,max);
		}
		switch(_index )
		{
		case 0:
			if(case1Label_)
			{
				case1Label_.text = text;
			}
			break;
		case 1:
			if(case2Label_)
			{
				case2Label_.text = text;
			}
			break;
		case 2:
			if(case3Label_)
			{
				case3Label_.text = text;
			}
			break;
		}
	}
	#endregion Set functions
	
	/// <summary>
	/// Changes only alpha and keeps the sprite's RGB, so a mask set earlier stays.
	/// </summary>
	private void SetUnitColor( float _alpha )
	{
		if(unitSprite_)
		{
			Color col = unitSprite_.color;
			col.a = _alpha;
			unitSprite_.color = col;
		}
	}
	/// <summary>
	/// Sets RGB to 0 on the unit and both koma sprites and keeps their alpha, so they render black
	/// while still fading.
	/// </summary>
	private void SetUnitColorMask()
	{
		if(unitSprite_)
		{
			Color col = unitSprite_.color;
			col.r = 0f;
			col.g = 0f;
			col.b = 0f;
			unitSprite_.color = col;
		}
		if(koma1Sprite_)
		{
			Color col = koma1Sprite_.color;
			col.r = 0f;
			col.g = 0f;
			col.b = 0f;
			koma1Sprite_.color = col;
		}
		if(koma2Sprite_)
		{
			Color col = koma2Sprite_.color;
			col.r = 0f;
			col.g = 0f;
			col.b = 0f;
			koma2Sprite_.color = col;
		}
	}
	
	#region Uity event function

	/// <summary>
	/// Does nothing when no click delegate is set.
	/// </summary>
	public void OnClick()
	{
		if(clickDelegate_!=null)
		{
			clickDelegate_(this);
		}
	}

	#endregion Uity event function
}
