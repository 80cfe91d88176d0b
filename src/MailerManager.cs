/*
 * Opens the device mail app with a prefilled contact form by building a mailto URL. The body holds
 * blank fields for the user to fill in, followed by the contact key from UserDataManager, the
 * operating system string and the device model.
 */
using UnityEngine;

/// <summary>
/// メーラーマネージャ
/// </summary>
public class MailerManager
{
    //--------------------------------------------------------//
    #region 定数.

    /// <summary> メールで送る表示 </summary>
    private const string MAIL_ADRESS = "support@contact.example";
    
    private const string NEW_LINE_STR = "\n";
    #endregion
    //--------------------------------------------------------//

    /// <summary>
    /// Mailerを立ち上げる
    /// </summary>
    public static void CallContactUs()
    {
        string inqID = Singleton<UserDataManager>.instance.ContactKey;
        string osStr = SystemInfo.deviceModel;
        string subjectStr = "【Re:Monster】ゴブリン転生記お問合せ";
        string bodyStr = "以下にお問合せ内容を記入いただき、送信してください。\n";
        bodyStr += "【発生日時】" + "\n";
        bodyStr += "" + "\n";    // 記入欄
        bodyStr += "【発生した内容の詳細】" + "\n";
        bodyStr += "※どの画面で何をしたらどうなったのかなどを記載お願いします。" + "\n";
        bodyStr += "※スクリーンショットがある場合は添付いただけますと幸いです。" + "\n";
        bodyStr += "" + "\n";    // 記入欄
        bodyStr += "" + "\n";    // 記入欄
        bodyStr += "以下の表示は調査に必要となるため、編集や削除はされないようお願いします。" + "\n";
        bodyStr += "-----" + "\n";
        bodyStr += "お問い合わせＩＤ：" + inqID + "\n";
        bodyStr += "バージョン：" + SystemInfo.operatingSystem + "\n";
        bodyStr += "機種名：" + osStr + "\n";

        // Subject and body are percent-encoded with Uri.EscapeDataString so the Japanese text,
        // spaces and newlines survive in the URL's query.
        subjectStr = System.Uri.EscapeDataString(subjectStr);
        bodyStr = System.Uri.EscapeDataString(bodyStr);

        // Application.OpenURL hands the mailto URL to the platform, which chooses the mail app.
        Application.OpenURL("mailto:" + MAIL_ADRESS + "?subject=" + subjectStr + "&body=" + bodyStr);
    }
}
