/*
 * Wraps Unity's Debug logging behind a static switch. Log, ErrorLog and WarningLog print only when
 * isTraceLog_ is true and the string is non-empty. Errors and warnings get a prefix tag.
 */
using UnityEngine;

/// <summary>
/// <para>プリント関連のまとめ.</para>
/// </summary>
public class TraceLogUtility : MonoBehaviour
{
	// Xfe上でyプリント表示するか否か
	private static readonly bool isPrintNativeLog_ = false;
	/// <summary>
	/// Because this is false, every method here prints nothing.
	/// </summary>
	private static readonly bool isTraceLog_ = false;

	public static void Log ( string str )
	{
		if( isTraceLog_ && !string.IsNullOrEmpty( str ) ) {

			Debug.Log( str );
		}
	}

	/// <summary>
	/// エラー出力
	/// </summary>
	/// <param name="str"></param>
	public static void ErrorLog ( string str )
	{
		if( isTraceLog_ && !string.IsNullOrEmpty( str ) ) {
			
			Debug.LogError( "<Error!> " + str );
		}
	}

	/// <summary>
	/// ワーニング出力
	/// </summary>
	/// <param name="str"></param>
	public static void WarningLog ( string str )
	{
		if( isTraceLog_ && !string.IsNullOrEmpty( str ) ) {
			
			Debug.LogWarning( "<Warning!> " + str );
		}
	}
}
