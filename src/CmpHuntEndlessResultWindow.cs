/*
 * Endless-hunt result window: SetResultData writes floor, kills, other entries, gold and
 * experience into whichever labels are assigned, showing "-" for zero counts and enabling the
 * "new" sprites when the old record was beaten. The completion button closes the window only after
 * ViewSetup has run, because OpenSetup resets the flag to false and ViewSetup sets it to true.
 */
using UnityEngine;

/// <summary>
/// 無限リザルトウィンドウ
/// </summary>
public class CmpHuntEndlessResultWindow : CmpUIWindow
{
		public UILabel		label_reachingFloorCount_	= null;	// 到達階
		public UILabel		label_enemyKillCount_		= null;	// 撃破数
		public UILabel		label_otherUserCount_		= null;	// 他エントリー
		public UILabel		label_getGold_				= null;	// 取得金貨
		public UILabel		label_getExp_				= null;	// 取得EXP

		public UILabel		label_otherUserBase_		= null;	// 他エントリー(太字)
		
		public UISprite		sprite_new_reachingFloorCount_	= null;	// 到達階 new
		public UISprite		sprite_new_enemyKillCount_		= null;	// 撃破数 new

		// 他傭兵団クリア数
		private readonly string OTHER_USER_BASE_TEXT		= "地下{0}階他傭兵団クリア数:";
		private readonly string OTHER_USER_COUNT_TEXT		= "{0}人";
		private readonly string ENEMY_KILL_COUNT_TEXT		= "{0}体";

		private readonly string REACHING_FLOOR_COUNT_TEXT	= "地下{0}階";
		private readonly string NON_HISTORY_TEXT			= "-";

		/// <summary>
		/// Shown in place of a count when nobody else has an entry but a floor was reached.
		/// </summary>
		private readonly string REACHING_FLOOR_FIRST_TEXT	= "初到達";

		/// <summary>
		/// Guards OnClickCompletionButton; false from OpenSetup until ViewSetup.
		/// </summary>
		private bool isOpen_ = false;

		/// <summary>
		/// Drops the inspector references after the base cleanup.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();

			label_reachingFloorCount_ = null;
			label_enemyKillCount_ = null;
			label_otherUserCount_ = null;
			label_getGold_ = null;
			label_getExp_ = null;

			label_otherUserBase_ = null;

			sprite_new_reachingFloorCount_ = null;
			sprite_new_enemyKillCount_ = null;
		}

		// Use this for initialization
		void Start()
		{

		}

		// Update is called once per frame
		void Update()
		{

		}

		protected override void OpenSetup()
		{
			base.OpenSetup();
			
			Initialize ( );
		}

		protected override void ViewSetup()
		{
			base.ViewSetup();
			
			isOpen_ = true;
		}

		private	void Initialize ( )
		{
			isOpen_ = false;
		}

		/// <summary>
		///  リザルトデータ
		/// </summary>
		public	void SetResultData ( EndlessResultNeedData _needData )
		{
			// With null data every value stays 0, so labels show "-" or 0 and no "new" sprite is
			// enabled.
			bool	isNewReachingOld = false;
			bool	isNewEnemyKill = false;

			int reachingFloorCount = 0;
			int enemyKillCount = 0;

			int otherUserCount = 0;
			int gold = 0;
			int exp = 0;

			if ( _needData != null )
			{
				reachingFloorCount = _needData.reachingFloorCount_;
				enemyKillCount = _needData.enemyKillCount_;

				otherUserCount = _needData.otherUserCount_;
				gold = _needData.gold_;
				exp = _needData.exp_;

				// Strictly greater, so matching the old record is not new; a missing old-record
				// key makes the old value equal the current one.
				isNewReachingOld = ( reachingFloorCount > _needData.maxFloorOld_ );
				isNewEnemyKill = ( enemyKillCount > _needData.maxEnemyScoreOld_ );
			}

			string reachingNum = string.Empty;
			string enemyNum = string.Empty;

			if ( label_reachingFloorCount_ )
			{
				// A zero count shows "-" inside the floor format, any other value shows the
				// number.
				reachingNum = ( reachingFloorCount == 0 ) ? NON_HISTORY_TEXT : string.Empty + reachingFloorCount;
				label_reachingFloorCount_.text = string.Format ( REACHING_FLOOR_COUNT_TEXT, reachingNum );
			}

			if ( label_enemyKillCount_ )
			{
				enemyNum = ( enemyKillCount == 0 ) ? NON_HISTORY_TEXT : string.Empty + enemyKillCount;
				label_enemyKillCount_.text = string.Format ( ENEMY_KILL_COUNT_TEXT, enemyNum );
			}

			if ( label_otherUserCount_ )
			{
				string	otherUserNum = string.Empty;

				// 他ユーザ数が 0 だったら NON_HISTORY を表示 ( 初到達の場合は、初到達を表示 )
				if ( otherUserCount == 0 )
				{
					// Zero other entries shows "-" with the count suffix when no floor was
					// reached, otherwise the first-arrival text alone.
					if ( reachingFloorCount == 0 )
					{
						otherUserNum = string.Format ( OTHER_USER_COUNT_TEXT, NON_HISTORY_TEXT );
					}
					else
					{
						otherUserNum = REACHING_FLOOR_FIRST_TEXT;
					}
				}
				else
				{
					otherUserNum = string.Format ( OTHER_USER_COUNT_TEXT, otherUserCount );
				}

				label_otherUserCount_.text = otherUserNum;
			}

			if ( label_getGold_ )
			{
				// Gold and experience are shown as plain numbers, including 0.
				label_getGold_.text = string.Empty + gold;
			}

			if ( label_getExp_ )
			{
				label_getExp_.text = string.Empty + exp;
			}

			if ( label_otherUserBase_ )
			{
				string	floorNum = ( reachingFloorCount == 0 )? NON_HISTORY_TEXT : string.Empty + reachingFloorCount;
				label_otherUserBase_.text = string.Format( OTHER_USER_BASE_TEXT, floorNum );
			}

			//NEW 文言
			if ( sprite_new_reachingFloorCount_ )
			{
				sprite_new_reachingFloorCount_.enabled = isNewReachingOld;

				if ( label_reachingFloorCount_ && isNewReachingOld )
				{
					// Moves the sprite's local x to the measured width of the label text at the
					// label's font size.
					Vector2 textSize = CmpAdventureMainWindowText.GetTextSize ( label_reachingFloorCount_.text, label_reachingFloorCount_.fontSize );
				
					Vector3 pos = sprite_new_reachingFloorCount_.transform.localPosition;
					pos.x = textSize.x;
					sprite_new_reachingFloorCount_.transform.localPosition = pos;
				}
			}
			if ( sprite_new_enemyKillCount_ )
			{
				sprite_new_enemyKillCount_.enabled = isNewEnemyKill;

				if ( label_enemyKillCount_ && isNewEnemyKill )
				{
					Vector2 textSize = CmpAdventureMainWindowText.GetTextSize ( label_enemyKillCount_.text, label_enemyKillCount_.fontSize );
			
					Vector3 pos = sprite_new_enemyKillCount_.transform.localPosition;
					pos.x = textSize.x;
					sprite_new_enemyKillCount_.transform.localPosition = pos;
				}
			}
		}

		/// <summary>
		///  完了ボタン入力
		/// </summary>
		public	void OnClickCompletionButton ( )
		{
			// Ignores taps before ViewSetup has run.
			if ( ! isOpen_ )
			{
				return;
			}

			Close ( );
		}
}
