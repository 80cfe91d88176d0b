/*
 * Shows the name of the selected party action in a label and shows or hides it through a tween
 * control. SetVisible animates with Play, and SetImmediateVisible jumps to the end state with
 * Skip. isActive_ records the most recently requested state.
 */
namespace Battle {
using UnityEngine;

	/// <summary>
	/// 選択中のパーティーのアクションの名前表すラベルコンポーネント
	/// </summary>
	public class CmpUnitActionLabel : MonoBehaviour {

		#region Member
		public UILabel			label_;
		public CmpUITweenControl	tweenControl_;

		/// <summary>
		/// Requested visibility, false after Awake.
		/// </summary>
		private bool			isActive_;
		#endregion	// Member

		#region Monobehaviour
		private void OnDestroy() {
			label_				= null;
			tweenControl_		= null;
		}

		private void Awake() {
			this.isActive_		= false;
		}

		// Use this for initialization
		private void Start () {
		}
	
		// Update is called once per frame
		private void Update () {
		}
		#endregion	// Monobehavior

		#region Builting Function
		#endregion	// Builting Function

		#region Setter Function
		/// <summary>
		/// ユニット名の表示
		/// </summary>
		/// <param name="_text"></param>
		//--------------------------------------------------------------------------------------
		public void SetUnitName(string _text) {
			if (label_) label_.text = _text;
			// Marks the label active but starts no tween, so it becomes visible only through one
			// of the visibility setters.
			isActive_ = true;
		}

		/// <summary>
		/// 表示状態の変更
		/// </summary>
		/// <param name="_visible"></param>
		//--------------------------------------------------------------------------------------
		public void SetVisible(bool _visible) {
			isActive_ = _visible;
			
			// Without a tween control only the flag changes and nothing on screen moves.
			if(tweenControl_)tweenControl_.Play(isActive_);
		}

		/// <summary>
		/// 表示状態の即時変更
		/// </summary>
		/// <param name="_visible"></param>
		//--------------------------------------------------------------------------------------
		public void SetImmediateVisible(bool _visible) {
			isActive_ = _visible;

			// Skip is used here instead of Play so the state applies at once with no animation.
			if(tweenControl_)tweenControl_.Skip(isActive_);
		}
		#endregion	//Setter Function

		#region Event
		#endregion	// Event
	}
}
