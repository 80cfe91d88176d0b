/*
 * Blocks touches while a screen fade runs. Start builds one child object carrying an NGUI label
 * with a very high depth, a 1280x720 box collider, a kinematic rigidbody without gravity, and a
 * button whose click does nothing. Update keeps that object active only while FadeManager reports
 * a fade, so taps during a fade land on it instead of reaching the widgets below.
 */
using UnityEngine;


/// <summary>
/// フェード中のタッチ防止クラス.
/// </summary>
public class CmpUIScreenKeeper : MonoBehaviour 
{
    /// <summary>
    /// ターゲットオブジェクト.
    /// </summary>
    private GameObject targetObj_ = null;
    /// <summary>
    /// ボックスコライダー.
    /// </summary>
    private BoxCollider boxCollider_ = null;
    /// <summary>
    /// ボタン.
    /// </summary>
    private UIButton dummyButton_ = null;
    /// <summary>
    /// リットボディ.
    /// </summary>
    private Rigidbody rigidbody_ = null;
    /// <summary>
    /// フェードマネージャ.
    /// </summary>
    private FadeManager fadeManager_ = null;

    void OnDestroy()
    {
        targetObj_ = null;
        boxCollider_ = null;
        dummyButton_ = null;
        rigidbody_ = null;
        fadeManager_ = null;
    }

    /// <summary>
    /// 開始時.
    /// </summary>
	void Start()
    {
        fadeManager_ = Singleton<FadeManager>.instance;

        // ウィジェットの追加
        UILabel label = NGUITools.AddWidget<UILabel>(gameObject);
        targetObj_ = label.gameObject;
        // The very high depth places the invisible label, and so its collider, above other
        // widgets.
        label.depth = 99999;
        label.name = "DummyLabel";

        // ボックスコライダーの追加
        boxCollider_ = targetObj_.AddComponent<BoxCollider>();
        // 大きさ設定
        boxCollider_.size = new Vector2(1280f,720f);

        // リジットボディの追加
        rigidbody_ = targetObj_.AddComponent<Rigidbody>();
        rigidbody_.isKinematic = true;
        rigidbody_.useGravity = false;

        // ボタンスクリプト
        dummyButton_ = targetObj_.AddComponent<UIButton>();
        // The empty handler consumes the click and has no other effect.
        EventDelegate.Add(dummyButton_.onClick, OnDummyButton);
    }

    /// <summary>
    /// 更新時.
    /// </summary>
	void Update()
    {
        // フェードマネージャが存在しない場合は処理しない
        if (fadeManager_ == null)
        {
            return;
        }

        // フェード中はダミーボタンを有効に
        if ( fadeManager_.IsFade() )
        {
            // The object is re-evaluated every frame, so blocking starts and stops on the same
            // frame that IsFade changes.
            targetObj_.SetActive(true);
        }
        else
        {
            targetObj_.SetActive(false);
        }
    }

    /// <summary>
    /// ダミーボタン押下時.
    /// </summary>
    public void OnDummyButton()
    {
        /// 情報を取得したのでなにもしない
    }
}
