/*
 * Builds and manages a rectangular battle grid. Init reads the grid size from a child polygon
 * mesh, spawns one collider GameObject per square under an anchor, and records a SquareStayInfo
 * for each in a row-major list, so index = y * width + x. The other methods convert between grid
 * coordinates, square objects and world positions; the world-to-grid lookup uses a 2D raycast on
 * the "Map" layer. A 3x3 party area centred on partyAreaPos_ is split into vanguard, middle and
 * rear squares by the current direction and tinted through the sibling colour manager. Init must
 * run after Start, because Start zeroes the grid size and creates the list that Init fills.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Battle;

//-------------------------------------------------------
// SquareStayInfo
//-------------------------------------------------------
public class SquareStayInfo
{
	/// <summary>
	/// The collider object created for this square by Init.
	/// </summary>
	public GameObject			square_			= null;
	/// <summary>
	/// A square counts as vacant only when both this and moveUnit_ are null.
	/// </summary>
	public CmpBattleUnitBase	currentUnit_	= null;
	public CmpBattleUnitBase	moveUnit_		= null;
	/// <summary>
	/// Grid column and row of the square, filled in by Init.
	/// </summary>
	public Battle.SquaresPosition pos_ = null;

	public SquareStayInfo()
	{
		pos_ = new SquaresPosition();	
	}

	/// <summary>
	/// Clears occupancy but keeps the square object and position, so the entry can be reused for
	/// the next wave.
	/// </summary>
	public void Cleanup()
	{
		currentUnit_	= null;
		moveUnit_		= null;
	}

	/// <summary>
	/// Drops every reference, including pos_, so reading pos_.x afterwards would throw.
	/// </summary>
	public void Destroy()
	{
		square_			= null;
		pos_			= null;
		currentUnit_	= null;
		moveUnit_		= null;
	}

	public bool IsVacancy()
	{
		bool rt = false;
		if( currentUnit_ == null && moveUnit_ == null )
		{
			rt = true;
		}
		return rt;
	}
}

namespace Battle
{
	public class CmpSquares : MonoBehaviour
	{
		/// <summary>
		/// Parent of every square object; taken from a child named "Anchor" or created in Awake.
		/// </summary>
		GameObject objAnchor_ = null;

		public CmpPolygonMeshCreator cmpSquaresMesh_ { get; private set; }

		public int squareWidth_ { get; private set; }

		public int squareHeight_ { get; private set; }

		public float squareScale_ { get; private set; }

		/// <summary>
		/// Centre of the 3x3 party area; while null, GetPartyAreaType returns NA for every square.
		/// </summary>
		public SquaresPosition partyAreaPos_ { get; private set; }

		CmpSquareColorManager cmpColorManager_ = null;

		private List<SquareStayInfo> squareList_ = null;

		/// <summary>
		/// Cast to int to pick a row of PartyAreaTypeDeffine, so its value must be 0 to 3.
		/// </summary>
		public PartyAreaDirection partyAreaDirection_;

		/// <summary>
		/// At the end of Init its x and y replace the object's x and y, while its z is added to the
		/// current z.
		/// </summary>
		private Vector3 correctionPos_ = new Vector3(0,0,0);
		// 陣形区画の対象となるマス
		static readonly int[][] PartyTargetList = new int[][]
		{
			new int[]{-1, 1},   new int[]{-1, 0},   new int[]{-1, -1},
		    new int[]{ 0, 1},   new int[]{ 0, 0},   new int[]{ 0, -1},
		    new int[]{ 1, 1},   new int[]{ 1, 0},   new int[]{ 1, -1},
		};

		// 陣形区画タイプ定義
		static readonly PartyAreaType[][] PartyAreaTypeDeffine = new PartyAreaType[][]
		{
			// ↑
			new PartyAreaType[]
			{
				PartyAreaType.Vanguard,	PartyAreaType.Vanguard,	 		PartyAreaType.Vanguard,
				PartyAreaType.MiddleGuard,	PartyAreaType.MiddleGuard,	PartyAreaType.MiddleGuard,
				PartyAreaType.Rearguard,	PartyAreaType.Rearguard,		PartyAreaType.Rearguard,
			},
			// →
			new PartyAreaType[]
			{
				PartyAreaType.Rearguard,	PartyAreaType.MiddleGuard,	PartyAreaType.Vanguard,
				PartyAreaType.Rearguard,	PartyAreaType.MiddleGuard,	PartyAreaType.Vanguard,
				PartyAreaType.Rearguard,	PartyAreaType.MiddleGuard,	PartyAreaType.Vanguard,
			},
			// ↓
			new PartyAreaType[]
			{
				PartyAreaType.Rearguard,	PartyAreaType.Rearguard,		PartyAreaType.Rearguard,
				PartyAreaType.MiddleGuard,	PartyAreaType.MiddleGuard,	PartyAreaType.MiddleGuard,
				PartyAreaType.Vanguard,	PartyAreaType.Vanguard,			PartyAreaType.Vanguard,
				},
			// ←
			new PartyAreaType[]
			{
				PartyAreaType.Vanguard,	PartyAreaType.MiddleGuard,	PartyAreaType.Rearguard,
				PartyAreaType.Vanguard,	PartyAreaType.MiddleGuard,	PartyAreaType.Rearguard,
				PartyAreaType.Vanguard,	PartyAreaType.MiddleGuard,	PartyAreaType.Rearguard,
			},
		};

		/** マスのサイズ */
		public static readonly int SizeWidth  = 128;
		/// <summary>
		/// Together with SizeWidth this is divided by 100, giving a 1.28 by 1.28 world-unit
		/// collider and GetWorldSquareSize result.
		/// </summary>
		public static readonly int SizeHeight = 128;

		/// <summary>
		/// Scans every enum value for one whose integer matches; any unmatched number falls back to
		/// West.
		/// </summary>
		public static PartyAreaDirection IntToPartyAreaDirection(int _dir)
		{
			PartyAreaDirection data = PartyAreaDirection.West;

			foreach (PartyAreaDirection value in Enum.GetValues(typeof(PartyAreaDirection)))
			{
				if (_dir == (int)value)
				{
					data = value;
					break;
				}
			}
			return data;
		}

		/// <summary>
		/// Throws if the mesh creator child or the colour manager is missing, because later methods
		/// use both without further checks.
		/// </summary>
		void Awake()
		{
			cmpSquaresMesh_ = transform.GetComponentInChildren<CmpPolygonMeshCreator>();
			if (!cmpSquaresMesh_)
			{
				throw new UnityException("CmpSquares#Awake GetComponentError! \"CmpPolygonMeshCreator\" Not Found.");
			}

			cmpColorManager_ = this.GetComponent<CmpSquareColorManager>();
			if (!cmpColorManager_)
			{
				throw new UnityException("CmpSquares#Awake GetComponentError! \"CmpSquareColorManager\" Not Found.");
			}

			// If there is no "Anchor" child, an unnamed empty child at local origin takes its
			// place.
			Transform objAnchor = transform.FindChild("Anchor");
			if (!objAnchor)
			{
				objAnchor_ = new GameObject();
				objAnchor_.transform.parent = this.gameObject.transform; 
				objAnchor_.transform.localPosition = new Vector3(0, 0, 0);
			}
			else
			{
				objAnchor_ = objAnchor.gameObject;
			}
		}

		void Start()
		{
			// Stays zero until Init reads the mesh size, so bounds checks reject every position
			// before then.
			squareWidth_  = 0;
			squareHeight_ = 0;

			// スケールは固定
			squareScale_ = 1.0f;

			squareList_ = new List<SquareStayInfo>();
		}

		void OnDestroy()
		{
			cmpSquaresMesh_	= null;
			objAnchor_		= null;
			cmpColorManager_	= null;

			// Each entry's references are released before the list itself is dropped.
			if(squareList_ != null)
			{
				for(int i=0; i< squareList_.Count; ++i) 
				{
					if(squareList_[i] != null)
					{
						squareList_[i].Destroy();			
					}
				}
				squareList_.Clear();
			}
			squareList_ = null;

			partyAreaPos_ = null;
		}

		void Update()
		{
		}

		/// <summary>
		/// Falls back to 1.0 when there is no mesh, and Init uses this value as the spacing between
		/// square centres.
		/// </summary>
		public float GetSquareWidthSize()
		{
			float rt = 1.0f;
			if( cmpSquaresMesh_ )
			{
				rt = cmpSquaresMesh_.worldSize_.x;
			}
			return rt;
		}

		public float GetSquareHeightSize()
		{
			float rt = 1.0f;
			if( cmpSquaresMesh_ )
			{
				rt = cmpSquaresMesh_.worldSize_.y;
			}
			return rt;
		}

		public void SetFieldMeshVisible(bool _visible)
		{
			if( cmpSquaresMesh_.meshRenderer_ )
			{
				cmpSquaresMesh_.meshRenderer_.enabled = _visible;
			}
		}

		/// <summary>
		/// Builds the mesh, hides it, then creates one collider object per square in row-major
		/// order.
		/// </summary>
		public void Init()
		{
			if( cmpSquaresMesh_ )
			{
				cmpSquaresMesh_.CreatePolygonMesh();
				SetFieldMeshVisible(false);
				squareWidth_  = (int)cmpSquaresMesh_.size_.x;
				squareHeight_ = (int)cmpSquaresMesh_.size_.y;
			}

			// マスの分だけタップ用のGameObjectを配置
			for(int i=0; i< squareWidth_*squareHeight_; ++i) 
			{
				GameObject squareObj = new GameObject();
				BoxCollider2D collider = squareObj.AddComponent<BoxCollider2D>();
				collider.size = new Vector2( CmpSquares.SizeWidth / 100.0f, CmpSquares.SizeHeight / 100.0f );
				squareObj.layer = LayerMask.NameToLayer("Map");
				squareObj.transform.parent	= objAnchor_.transform;

				// Row-major split: with a width of 4, i = 9 gives row 2, column 1.
				int tmp_y = i / squareWidth_;
				int tmp_x = i % squareWidth_;
				squareObj.name = "square_" + tmp_y + "_" + tmp_x;
				float width		= GetSquareWidthSize();
				float height	= GetSquareHeightSize();
				// Centres the grid on the origin; width 3, height 2 and cell size 1 put i = 4 (x
				// 1, y 1) at (0, 0.5).
				float position_x	= (tmp_x * width)		+ (-squareWidth_ * width / 2)	+ (width / 2);
				float position_y	= (tmp_y * height)		+ (-squareHeight_* height / 2)	+ (height / 2);
				// World position is set after parenting, so squares are placed around the world
				// origin and then carried along when the object moves below.
				squareObj.transform.position = new Vector3(position_x, position_y, this.gameObject.transform.position.z );
				squareObj.transform.localScale = new Vector3( squareScale_, squareScale_, 1 );

				// The list exists only after Start; without it the collider objects are still
				// created but never recorded.
				if(squareList_ != null)
				{
					SquareStayInfo squareInfo = new SquareStayInfo();
					squareInfo.square_ = squareObj;
					squareInfo.pos_.x = tmp_x;
					squareInfo.pos_.y = tmp_y;
					squareList_.Add(squareInfo);
				}
			}

			// The squares are children of the anchor, so moving this object shifts the whole grid
			// with it.
			float x = correctionPos_.x;
			float y = correctionPos_.y;
			float z = correctionPos_.z + this.gameObject.transform.position.z;
			this.gameObject.transform.position = new Vector3(x, y, z);
		}

		/// <summary>
		/// Ｃｌｅａｎｕｐ　　
		/// </summary>
		public void CleanupWaveSquare()
		{
			cmpColorManager_.ClearAll();
			partyAreaPos_ = null;

			if (squareList_ != null)
			{
				foreach (SquareStayInfo stayInfo in squareList_)
				{
					// A null entry logs and returns at once, so entries after it keep their units.
					if (stayInfo == null)
					{
						TraceLogUtility.ErrorLog("CmpSquares#CleanupWaveSquare Error!");
						return;
					}
					stayInfo.Cleanup();
				}
			}
		}

		/// <summary>
		/// Stores the centre and direction even when the list or colour manager is missing, so area
		/// lookups still work then.
		/// </summary>
		public void SetPartyArea(SquaresPosition _pos, int _typeNo)
		{
			if (_pos == null)
			{
				return;
			}

			partyAreaPos_ 	= _pos;
			partyAreaDirection_ = IntToPartyAreaDirection(_typeNo);
			if (squareList_ == null || cmpColorManager_ == null)
			{
				return;
			}

			// Removes the fill items (id 1) and the frame items (ids 2 to 4) left by an earlier
			// party area before new ones are drawn.
			cmpColorManager_.ClearItem(1, CmpSquareColorManager.SquareOption.PartyArea_V);
			cmpColorManager_.ClearItem(1, CmpSquareColorManager.SquareOption.PartyArea_M);
			cmpColorManager_.ClearItem(1, CmpSquareColorManager.SquareOption.PartyArea_R);
			cmpColorManager_.ClearItem(2, CmpSquareColorManager.SquareOption.PartyArea_V);
			cmpColorManager_.ClearItem(3, CmpSquareColorManager.SquareOption.PartyArea_M);
			cmpColorManager_.ClearItem(4, CmpSquareColorManager.SquareOption.PartyArea_R);

			for(int i = 0; i < PartyTargetList.Length; ++i)
			{
				int x = _pos.x + PartyTargetList[i][0];
				int y = _pos.y + PartyTargetList[i][1];
				// 範囲外かどうかチェック
				if (x < 0 || this.squareWidth_ <= x || y < 0 || this.squareHeight_ <= y)
				{
					continue;
				}
				// マス情報を取得
				int num = (this.squareWidth_ * y) + x;
				if (num >= squareList_.Count )
				{
					continue;
				}
				SquareStayInfo squareInfo = squareList_[num];
				GameObject square = squareInfo.square_;
				if( square != null )
				{
					CmpSquareColorManager.SquareOption option = CmpSquareColorManager.SquareOption.PartyArea_V;
					// The type comes from the square's stored position and the direction table,
					// not from loop index i.
					PartyAreaType type = GetPartyAreaType(squareInfo.pos_);
					CmpSquareColorManager.Code code = CmpSquareColorManager.Code.PartyArea_V;
					if (type == PartyAreaType.Vanguard)
					{
						option = CmpSquareColorManager.SquareOption.PartyArea_V;
						code = CmpSquareColorManager.Code.PartyArea_V;
					}
					else if (type == PartyAreaType.MiddleGuard)
					{
						option = CmpSquareColorManager.SquareOption.PartyArea_M;
						code = CmpSquareColorManager.Code.PartyArea_M; 
					}
					else if (type == PartyAreaType.Rearguard)
					{
						option = CmpSquareColorManager.SquareOption.PartyArea_R;
						code = CmpSquareColorManager.Code.PartyArea_R;
					}
					// マスの塗り
					CmpSquareColorItem item = cmpColorManager_.CreateItem(1, option, square);
					Vector3 pos = item.transform.localPosition;
					// The fill sits at a larger local z than any frame; each frame's z shifts by
					// 0.00001 per code value, so a code value of 3 gives -0.00017.
					pos.z = 0.0001f;
					item.transform.localPosition = pos;
					// マスのフレーム
					item = cmpColorManager_.CreateItem((int)code, option, square);
					pos = item.transform.localPosition;
					pos.z = -0.0002f + (int)code *0.00001f;
					item.transform.localPosition = pos;
				}
			}
		}

		/// <summary>
		/// True for all nine offsets around the centre, including ones that fall off the grid.
		/// </summary>
		public bool CheckInPartyArea(SquaresPosition _pos)
		{
			bool result = false;
			if (GetPartyAreaType(_pos) != PartyAreaType.NA)
			{
				result = true;
			}
			return result; 
		}

		/// <summary>
		/// Needs partyAreaPos_ set; slot i matches PartyTargetList[i], and slots for off-grid
		/// offsets hold null.
		/// </summary>
		public SquareStayInfo[] GetPartyAreaInfo()
		{
			int length = PartyTargetList.Length;
			SquareStayInfo[] target = new SquareStayInfo[length];

			for (int i = 0; i < length; ++i)
			{
				int[] targetPos = PartyTargetList[i];
				int x = partyAreaPos_.x + targetPos[0];
				int y = partyAreaPos_.y + targetPos[1];
				target[i] = GetSquareInfo(x, y);
			}
			return target;
		}

		// 引数の座標が区画のどのタイプに当たるか
		public PartyAreaType GetPartyAreaType(SquaresPosition _pos)
		{
			PartyAreaType type = PartyAreaType.NA;

			if (_pos == null || partyAreaPos_ == null)
			{
				return type;
			}

			// Example: with direction value 0, an offset of (1, 0) matches entry 7 and yields
			// Rearguard.
			PartyAreaType[] typeDeffine = PartyAreaTypeDeffine[(int)partyAreaDirection_];
			int x = _pos.x - partyAreaPos_.x;
			int y = _pos.y - partyAreaPos_.y;

			for (int i = 0; i < PartyTargetList.Length; ++i)
			{
				int[] target = PartyTargetList[i];
				if (target != null)
				{
					if (x == target[0] && y == target[1])
					{
						type = typeDeffine[i];
						break;
					}
				}
			}
			return type;
		}

		// 区画番号から対象の座標を返す
		public SquaresPosition GetPartyPos(int _index)
		{
			// Returns null for an index outside 0 to 8, but the resulting position itself is not
			// checked against the grid.
			if (0 <= _index && _index < PartyTargetList.Length)
			{
				int x = partyAreaPos_.x + PartyTargetList[_index][0];
				int y = partyAreaPos_.y + PartyTargetList[_index][1];
				SquaresPosition squarePos = new SquaresPosition(x, y);
				return squarePos;
			}
			return null;
		}

		/// <summary>
		/// Needs both _pos and partyAreaPos_ set; returns -1 when _pos is not one of the nine area
		/// squares.
		/// </summary>
		public int GetPartyPlacementIndex(SquaresPosition _pos)
		{
			int x = _pos.x - partyAreaPos_.x;
			int y = _pos.y - partyAreaPos_.y;
			int num = -1;
			for (int i = 0; i < PartyTargetList.Length; ++i)
			{
				if (x == PartyTargetList[i][0] && y == PartyTargetList[i][1])
				{
					num = i;
					break;
				}
			}
			return num;
		}

		/**
		* 座標位置のアンカーを取得
		* @param _pos = 座標
		*/
		public GameObject getSquareAnchor(SquaresPosition _pos)
		{
			int xx = _pos.x;
			int yy = _pos.y * squareWidth_;

			// The bounds tests run before the list is indexed, so out-of-grid positions return
			// null instead of indexing past the list.
			if( 0 <= _pos.x && _pos.x < squareWidth_ &&
				0 <= _pos.y && _pos.y < squareHeight_ &&
				squareList_[xx+yy] != null)
			{
				SquareStayInfo squareInfo = squareList_[xx+yy];
				return squareInfo.square_;
			}
			return null;
		}

		/**
		 * 座標を設定（範囲外ならnull）
		 * @param x = x座標、y = y座標
		 */
		public void SetSquarePosition(ref SquaresPosition _pos, int x, int y)
		{
			// Reuses the caller's instance when it exists, allocates one when it is null, and sets
			// the reference to null when the position is out of range.
			if( 0 <= x && x < squareWidth_ &&
				0 <= y && y < squareHeight_)
			{
				if (null == _pos)
				{
					_pos = new SquaresPosition();
				}
				_pos.SetXY(x, y);
			}
			else
			{
				_pos = null;
			}
		}

		/**
		 * 座標位置のアンカーのワールド座標位置を取得
		 * @param _pos = 座標
		 */
		public Vector3 getSquarePosition(SquaresPosition _pos)
		{
			if( _pos == null)
			{
				return new Vector3(0,0,0);
			}

			// Requires a fully built list; otherwise, like a null position, the result is the zero
			// vector, which a caller cannot tell apart from a square at the origin.
			if( squareList_ != null && 
				squareList_.Count == (squareWidth_*squareHeight_) )
			{
				int xx = _pos.x;
				int yy = _pos.y * squareWidth_;

				if( 0 <= _pos.x && _pos.x < squareWidth_ &&
					0 <= _pos.y && _pos.y < squareHeight_ &&
					squareList_[xx+yy] != null)
				{
					SquareStayInfo squareInfo = squareList_[xx+yy];
					return squareInfo.square_.transform.position;
				}
			}

			return new Vector3(0,0,0);
		}

		/**
		 * ワールド座標位置のアンカーのx,y座標位置を取得
		 * @param _worldPosition = ワールド座標位置
		 */
		public SquaresPosition getSquarePosition(Vector3 _worldPosition)
		{
			SquaresPosition squarePosition = null;

			// A zero-direction ray of length 20 picks up a Map-layer collider that overlaps the
			// point, then maps that object back to grid coordinates.
			LayerMask mapLayerMask = 1 << LayerMask.NameToLayer("Map");
			RaycastHit2D hit2D = Physics2D.Raycast(_worldPosition, Vector2.zero, 20, mapLayerMask);
			if (hit2D)
			{
				GameObject touchObj = hit2D.collider.gameObject;
				squarePosition = getSquarePosition(touchObj);
				return squarePosition;
			}
				
			return squarePosition;
		}

		/**
		 * 対象のマスのx,y座標位置を取得
		 * @param _target = 対象のマス
		 */
		public SquaresPosition getSquarePosition(GameObject _target)
		{
			if( _target == null)
			{
				return null;
			}

			if (null == this.squareList_)
			{
				return null;	
			}

			// Linear search by object identity; the column and row are rebuilt from the list
			// index, and the local position is added as well.
			for (int i = 0; i < this.squareList_.Count; ++i)
			{
				SquareStayInfo squareInfo = squareList_[i];
				GameObject square = squareInfo.square_;
				if (null == square)
				{
					continue;
				}
				if (_target.Equals(square))
				{
					// タップされたマスの座標を返す
					return new SquaresPosition
					{
						x = (i % squareWidth_),
						y = (i / squareWidth_),
						localPos = square.transform.localPosition,
					};
				}
			}
			return null;
		}

		/**
		 * 座標が範囲内かチェック
		 * @param _x = x座標、_y = y座標
		 */
		public bool CheckSquarePos(int _x, int _y)
		{
			if( 0<=_x && _x < squareWidth_ &&
				0<=_y && _y < squareHeight_)
			{
				return true;
			}
			return false;
		}

		public Vector2 GetWorldSquareSize()
		{
			return new Vector2( CmpSquares.SizeWidth / 100.0f , CmpSquares.SizeHeight / 100.0f );
		}

		/// <summary>
		/// Depth grows with the row: row 3 gives 0.03, and a null position gives 0.
		/// </summary>
		public float GetDepth(SquaresPosition _pos)
		{
			float result = 0.0f;
			if (_pos == null)
			{
				return result;
			}
			result = _pos.y * 0.0100f;
			return result;
		}

		public void SetSquareColor(long _id, CmpSquareColorManager.SquareOption _type, SquaresPosition _pos)
		{
			SetSquareColor(_id, _type, _pos, CmpSquareColorManager.Size.L_Middle, false);
		}

		public void SetSquareColor(long _id, CmpSquareColorManager.SquareOption _type, SquaresPosition _pos, CmpSquareColorManager.Size _size, bool isActive)
		{
			// _pos must name a square that exists, because the square object is read without a
			// null check.
			SquareStayInfo info = GetSquareInfo(_pos);
			CmpSquareColorItem item = cmpColorManager_.CreateItem(_id, _type, _size, info.square_);
			if (isActive)
			{
				item.StartAnim();
			}
		}

		/// <summary>
		/// 移動方向示す色を設置
		/// </summary>
		public CmpSquareColorItem SetMoveDirectionColor(long _id, CmpSquareColorManager.SquareOption _type, SquaresPosition _pos, SquaresPosition _basePos, bool isActive)
		{
			SquareStayInfo info = GetSquareInfo(_pos);
			CmpSquareColorItem item = cmpColorManager_.CreateItem(_id, _type, CmpSquareColorManager.Size.Large, info.square_);

			int x = _pos.x - _basePos.x;
			int y = _pos.y - _basePos.y;
			float num = 0.0f;
			// Offsets (1,0), (0,-1) and (-1,0) rotate the marker by 270, 180 and 90 degrees; (0,1)
			// and any other offset leave it at 0.
			if (x == 1 && y == 0)
			{
				num = 270.0f;
			}
			else if (x == 0 && y == -1)
			{
				num = 180.0f;
			}
			else if (x == -1 && y == 0)
			{
				num = 90.0f;
			}

			item.transform.localRotation = Quaternion.Euler(0f, 0f, num);
			if (isActive)
			{
				item.StartAnim();
			}
			
			return item;
		}

		/// <summary>
		/// 色を消す
		/// </summary>
		public void ClearSquareColor(long _id, CmpSquareColorManager.SquareOption _type, SquaresPosition _pos)
		{
			SquareStayInfo info = GetSquareInfo(_pos);
			cmpColorManager_.ClearItem(_id, _type, info.square_);
		}

		public bool SetSquareInfo(SquareStayInfo _info)
		{
			// Returns true whenever _info and the list exist, even if the position was negative or
			// past the list and nothing was stored.
			if( _info == null || squareList_ == null )
			{
				return false;
			}

			int xx = _info.pos_.x;
			int yy = _info.pos_.y;
			if( 0 <= xx && 0 <= yy )
			{
				int size = squareWidth_;
				if( (size*yy + xx) < squareList_.Count )
				{
					squareList_[(int)(size*yy + xx)] = _info;
				}
			}

			return true;
		}

		public SquareStayInfo GetSquareInfo(SquaresPosition _pos)
		{
			return GetSquareInfo(_pos.x, _pos.y);
		}

		public SquareStayInfo GetSquareInfo(int _x, int _y)
		{
			int xx = _x;
			int yy = _y;
			// There is no explicit upper bound on the row; rows past the end are rejected only
			// through the list count.
			if( 0 <= xx && xx < squareWidth_ && 0 <= yy )
			{
				int size = squareWidth_;
				if( (size*yy + xx) < squareList_.Count )
				{
					SquareStayInfo squareInfo = squareList_[(int)(size*yy + xx)];
					return squareInfo;
				}
			}
			return null;
		}

		public ArrayList CheckTargetSquares_GetInfo( SquaresPosition _centerPos,int[][] _areas)
		{
			ArrayList retArray = new ArrayList();

			if (_centerPos == null || _areas == null)
			{
				return retArray;
			}
			// One position object is reused for every lookup, which works because only the
			// looked-up SquareStayInfo entries are kept.
			SquaresPosition pos = new SquaresPosition();
			for (int i = 0; i < _areas.Length; ++i)
			{
				int[] target = _areas[i];
				if (target == null)
				{
					continue;
				}
				int x = _centerPos.x + target[0];
				int y = _centerPos.y + target[1];
				pos.x = x;
				pos.y = y;
				SquareStayInfo info = GetSquareInfo(pos);
				// Offsets that fall off the grid are dropped, so the result can be shorter than
				// _areas and keeps the order of the offsets that remain.
				if (info != null)
				{
					retArray.Add(info);
				}
			}
			return retArray;
		}
	}
}
