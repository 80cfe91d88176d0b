/*
 * Declares dialog button kinds and two ways to receive clicks and dismissals: a listener interface
 * or matching delegates.
 */
namespace Dialog
{
	/// <summary>
	/// ダイアログのボタン種別
	/// </summary>
	public enum DialogButtonType : int
	{
		Negative = 0,
		Positive = 1,
		Close = 2,
	}

	public interface DialogCallbackListener
	{
		bool OnClickDialog(int _id, DialogButtonType _type);
		void OnDismissDialog(int _id);
	}

	public delegate bool OnClickDialogDelegate(int _id, DialogButtonType _type);
	public delegate void OnDismissDialogDelegate(int _id);
}
