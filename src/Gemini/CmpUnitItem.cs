/*
 * Represents one entry in the unit list: it holds its unit data, shows the face, rarity piece and
 * type icon, and reports taps upward as OnClick. The scroll view sets its open flag and drawn
 * flag, and names it with its display index for sorting and culling.
 */
using UnityEngine;

public class CmpUnitItem : MonoBehaviour {
	
	/// <summary>
	/// Starts open; the scroll view clears it for units that are not owned, and closed items ignore
	/// taps and receive no face.
	/// </summary>
	private bool openFlag_ =true;	// ゲートオープン/クローズ - ドラック判定用にゲートはすべてオープンで起動するように変更
	public AllInOneUnitData data_=null;		// 管理しているユニットマスター
	public bool isFromPlayerScene_=false;	// ユニット一覧画面から呼ばれたかどうか
	
	public UITexture sprite_unitImg_;			// ユニット画像テクスチャ
	public UnityEngine.UI.Image sprite_piece_;					// レアリティコマ画像テクスチャ,スプライトに変更する場合はイメージコンポーネントに書き換え
	public UITexture sprite_type_;				// ヘビー級ノ何々
	public UITexture sprite_leader_;				// リーダーかどうか
	public UITexture sprite_formation_;			// 編成済みかどうかアイコン表示
	public UITexture sprite_lock_;				// ロック状態かどうかアイコン表示
	
	public Sprite texUnitImg{
		set{
			sprite_unitImg_.sprite2D = value;
		}
	}
	public Sprite texPieceImage{
		set{
			sprite_piece_.sprite=value;
			// Clearing the material makes the Image use its default material.
			sprite_piece_.material=null;
		}
	}
	public Sprite texTypeImage{
		set{
			sprite_type_.rightSprite2D=value;
		}
	}
	
	public bool OpenFlag
	{
		get{
			return openFlag_;
		}
	}

	// ソート、表示非表示(現在は表示非表示は考えないことにした)
	public bool drawItem=false;
	/// <summary>
	/// Read by the scroll view's culling, which skips items that are not drawn.
	/// </summary>
	public void SetDrawItem(bool _sw)
	{
		drawItem=_sw;
	}
	
	// ゲート開放セット
	public void SetOpenFlag(bool _isOpen)
	{
		openFlag_=_isOpen;
	}
	
	// 表示用データの登録
	public void SetData(AllInOneUnitData _unit, Sprite _spriteUnit, Sprite _spritePiece, Sprite _spriteType)
	{
		data_=_unit;
		
		texUnitImg=_spriteUnit;
		texPieceImage=_spritePiece;
		texTypeImage=_spriteType;
	}
	// 表示を隠したり、顔グラ欠損防止のため
	private void SetActive(bool _active)
	{
		// Activates right away, but deactivates only when CheckVisible finds the item outside the
		// clip region.
		if(gameObject.activeSelf!=_active){
			if(_active){//有効にして表示するなら
				gameObject.SetActive(_active);
			}else if(CheckVisible()==false) { // 不可視範囲になったらオブジェクトを非表示
				gameObject.SetActive(_active);
			}
		}
	}
	void OnTap()
	{
		if(openFlag_ == false ) return;
		
		UIPanel panel= NGUITools.FindInParents<UIPanel>(gameObject);
		// クリッピングパネルより上のオブジェクトは除く・・・画面外には表示されてるけど触れなくなったオブジェ
		if(panel!=null && panel.worldCorners[0].y+panel.worldCorners[1].y < transform.position.y ){
			return;
		}
		
		// With RequireReceiver, Unity logs an error when no parent handles OnClick.
		SendMessageUpwards("OnClick", gameObject, SendMessageOptions.RequireReceiver);
	}
	
	//渡した親オブジェクトのUIPanelのクリッピング範囲内かを矩形判定する
	private bool CheckVisible() {
		Vector4 clipRange;
		Vector2 halfSize;
		
		UIPanel panel= NGUITools.FindInParents<UIPanel>(gameObject);
		if(panel==null){
			Debug.LogError("親にクリッピングパネルを張ってください");
			return true;
		}
		
		clipRange = panel.finalClipRegion;
		//Spritesは表示位置が変なので判定を補正する
		//クリッピング矩形の下と上の位置で切り替える
		bool abovePosition = panel.worldCorners[0].y+panel.worldCorners[1].y < this.transform.position.y;	//アイテムは上にある
		bool belowPosition = panel.worldCorners[0].y+panel.worldCorners[1].y >= this.transform.position.y;	//アイテムは下にある
		//判定のために画像サイズ半分の大きさを計算する
		halfSize.x = 0;
		// Uses a 148-unit half extent, vertical for items below the panel centre and horizontal
		// for items above it, when testing against finalClipRegion.
		halfSize.y = 296/2;
		if(abovePosition) {
			halfSize.x = 296 /2 ;
			halfSize.y = 0;
		}
		//画面内右上の角の位置
		float right = this.transform.position.x + halfSize.x;
		float top = this.transform.position.y + halfSize.y;
		//画面内左下の角の位置
		float left = this.transform.position.x - halfSize.x;
		float bottom = this.transform.position.y - halfSize.y;
		//画面外上部
		bool isViewableTop = (clipRange.y + clipRange.w / 2) >= top;
		//画面外下部
		bool isViewableBottom = (clipRange.y - clipRange.w / 2) <= bottom;
		//画面外右部
		bool isViewableRight = (clipRange.x + clipRange.z / 2) >= right;
		//画面外左部
		bool isViewableLeft = (clipRange.x - clipRange.z / 2) <= left;
		//クリッピング矩形の中に入っているかどうか（要約）
		return isViewableBottom && isViewableTop && isViewableRight && isViewableLeft ;
	}
	
	public bool drawCheckState = false;
	void OnPress (bool state)
	{
		// Tweens to half scale over one second on both press and release.
		if(drawCheckState){
			if(state) TweenScale.Begin (gameObject, 1.0f, new Vector3(0.5f,0.5f,0.5f));
			else if (!state) TweenScale.Begin (gameObject, 1.0f, new Vector3(0.5f,0.5f,0.5f));
		}
	}
}
