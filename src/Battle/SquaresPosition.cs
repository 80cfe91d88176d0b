/*
 * Holds a grid square coordinate as two integers, plus a Vector3 for placing a game object. The
 * constructors and SetXY set only x and y; SetXY with a null position leaves the current values
 * unchanged.
 */
using UnityEngine;

namespace Battle
{
    //========================================.
    /// <summary>
    /// プレイヤーユニットの移動と同じ真ん中にスクエアを重ねている.
    /// X,Yは開始位置.
    /// </summary>
    public class SquaresPosition
    {
        /// <summary>配置Ｘ座標.</summary>
        public int x;
        /// <summary>配置Ｙ座標.</summary>
        public int y;
        /// <summary>ゲームオブジェクト配置座標.</summary>
        public Vector3 localPos;

        //----------------------------------------------.
        /// <summary>
        /// 初期化.
        /// </summary>
        public SquaresPosition()
        {
            // localPos is not set by either constructor and keeps the zero vector.
            x = 0;
            y = 0;
        }
        //----------------------------------------------.
        /// <summary>
        /// 初期化.
        /// </summary>
        public SquaresPosition(int _x, int _y)
        {
            x = _x;
            y = _y;
        }
        //----------------------------------------------.
        /// <summary>
        /// 座標設定.
        /// </summary>
        public void SetXY(SquaresPosition _pos)
        {
            if (_pos != null)
            {
                x = _pos.x;
                y = _pos.y;
            }
        }
        //----------------------------------------------.
        /// <summary>
        /// 座標設定.
        /// </summary>
        public void SetXY(int _x, int _y)
        {
            x = _x;
            y = _y;
        }
    }
}
