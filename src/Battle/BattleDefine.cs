/*
 * Declares the battle module's shared enums for damage affinity, game speed, gauges, notice
 * effects, party area and placement, unit actions, roles, facing, size, state and side. It also
 * declares two single-method callback interfaces, one taking a float damage point and one taking a
 * CmpSquareTarget.
 */
namespace Battle
{
	/// <summary>
	/// ダメージ相性
	/// </summary>
	public enum DamageState : int
	{
		Weak = 0,
		Normal = 1,
		Resist = 2,
	}

	/// <summary>
	/// ゲーム速度
	/// </summary>
	public enum GameSpeedState : int
	{
		Normal = 0,
		Speed1_5 = 1,
		Speed3 = 2,
	}

	public enum GaugeType : int
	{
		HitPoint = 0,
		Action = 1,
		MP = 2,
	}

	/// <summary>
	/// 通知演出の種類
	/// </summary>
	public enum NoticeEffectType : int
	{
		Lose = 0,
		Escape = 1,
		Timeup = 2,
		Start = 3,
		Clear = 4,
		Win = 5,
		Danger = 6,
		Boss = 7,
		Link = 8,
		Floor = 9,
		/// <summary>
		/// None is 100, apart from the 0 to 9 run, so adding an effect numbered 10 does not collide
		/// with it.
		/// </summary>
		None = 100,
	}

	public enum PartyAreaDirection : int
	{
		West = 0,
		South = 1,
		East = 2,
		North = 3,
	}

	/// <summary>
	/// パーティの配置区分
	/// </summary>
	public enum PartyAreaType : int
	{
		Vanguard = 0,
		MiddleGuard = 1,
		Rearguard = 2,
		NA = 99,
	}

	public interface PlayerUnitCallbackListener
	{
		void OnHitDamage(float _point);
	}

	public interface TargetRecycleInterface
	{
		void TargetRecycling(CmpSquareTarget _target);
	}

	public enum UnitAction : int
	{
		Idle = 0,
		Prepare = 1,
		Move = 2,
		Attack = 3,
		Finish = 4,
	}

	public enum UnitActionCharge : int
	{
		Idle = 0,
		Prepare = 1,
		Charge = 2,
		Finish = 3,
	}

	public enum UnitActionRole : int
	{
		Walker = 0,
		Attacker = 1,
		Supporter = 2,
		Obstructor = 3,
		Healer = 4,
		Resetter = 5,
	}

	public enum UnitActionType : int
	{
		Move = 0,
		Attack = 1,
		Lost = 2,
		/// <summary>
		/// Wait is an alias of Move, so both are 0 and a switch cannot hold separate case labels
		/// for them.
		/// </summary>
		Wait = Move,
	}

	public enum UnitDirection : int
	{
		Left = 0,
		Down = 1,
		Right = 2,
		Up = 3,
	}

	public enum UnitSize : int
	{
		Normal = 0,
		Large = 1,
		Small = Normal,
	}

	/// <summary>
	/// ユニットの状態
	/// </summary>
	public enum UnitState : int
	{
		Init = 0,
		Idle = 1,
		Wait = 2,
		Charge = 3,
		Action = 4,
		Think = 5,
		Finish = 6,
		Death = 7,
	}

	public enum UnitType : int
	{
		Party = 0,
		Enemy = 1,
		/// <summary>
		/// eParty equals Party (0), as Small equals Normal in UnitSize; aliased members compare
		/// equal, and ToString may return either name.
		/// </summary>
		eParty = Party,
	}
}
