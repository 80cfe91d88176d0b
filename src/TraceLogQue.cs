/*
 * Collects timestamped messages in a singleton queue that holds at most MAX_LOG lines, and echoes
 * each one to the Unity log; null or empty messages are ignored.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// <para>トレースログのキュー.</para>
/// 起動・通信の経過を直近 MAX_LOG 件だけ溜めて、ログにも出す
/// </summary>
public class TraceLogQue : Singleton<TraceLogQue>
{
	#region 定義

	public static readonly int MAX_LOG = 100;

	#endregion

	#region フィールド

	private Queue<string> logQue_ = new Queue<string>();

	#endregion

	#region 公開

	/// <summary>
	/// ログを積む
	/// </summary>
	public void SendMessage( string _message )
	{
		if( string.IsNullOrEmpty( _message ) ) {
			return;
		}
		string line = string.Format( "[{0:HH:mm:ss}] {1}", System.DateTime.Now, _message );
		logQue_.Enqueue( line );
		// With MAX_LOG at 100, the 101st message drops the oldest line.
		while( logQue_.Count > MAX_LOG ) {
			logQue_.Dequeue();
		}
		Debug.Log( line );
	}

	#endregion
}
