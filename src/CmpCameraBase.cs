using UnityEngine;

/// <summary>
/// Members keep default values 0 to 2, so the underlying number grows from near to far.
/// </summary>
public enum CameraZoomType
{
	Near,       // 近い
	Middle,     // 中間
	Far,        // 遠く
}

/// <summary>
/// None is 0, the value an unset field of this type holds.
/// </summary>
public enum CameraZoomMotion
{
	None,       // 変更しない
	Execution,  // 即実行
	Begin,      // ズーム開始
	Animation,  // ズーム中
	End,        // ズーム終了
}
