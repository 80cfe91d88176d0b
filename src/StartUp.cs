// ゲームオブジェクト「StartUp」にアタッチされているスクリプトです。
using UnityEngine;

/// <summary>
/// 計測開始命令をする部分
/// </summary>
public class StartUp : MonoBehaviour
{
    void Start()
    {
        // 計測の開始処理
        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY_HERE");
        // Logs the id to the console once the key has been set.
        print("AppsFlyerId = " + AppsFlyer.getAppsFlyerId());
    }

    // Update is called once per frame
    void Update()
    {

    }
}
