/*
 * Runs adventure-scene screen transitions built on a captured screenshot. SetFade sends each
 * request on: Defalte continues the main sequence, ScreenSet captures and reloads the screen and
 * then continues, and EightPaper captures first when no strips are ready yet. The first EightPaper
 * pass cuts the texture into eight vertical strips on the Paper children and continues. A second
 * EightPaper request starts Update's timed animation of those strips, which later resets and hides
 * them and calls NextExe. nowFadeType_ records what has been prepared and nowExeFadeType_ what is
 * running.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CmpAdventureFade : MonoBehaviour
{
	//八等分ペーパー
	public GameObject objEightPaper_;

	//オブジェクト（八等分）
	private GameObject[] objPaper;

	//ファイルの場所
	private string filePath_;

	//ファイルの名前
	private string fileName_;

	//フェードステータス
	public enum FADETYPE : int
	{
		Defalte = 0,
		ScreenSet,		//スクリーンショット
		EightPaper,		//八等分
	}
	private FADETYPE nowFadeType_;
	private FADETYPE nowExeFadeType_;

	//テクスチャ
	private Texture2D screenShotTexture_;
	//スプライト
	private Sprite nowScreen_;

	//処理を始めた時間
	private float fadeStartTime_;

	//実行時間
	private float fadeExeSecond_;

	//８等分
	private int eightPaper_PaperCount_;

	// Use this for initialization
	void Start()
	{
		//８等分
		objPaper = new GameObject[8];

		// Requires children named Paper1 to Paper8 under objEightPaper_; objPaper[i] holds
		// Paper(i+1).
		for(int i = 0; i < 8; i++)
		{ objPaper[i] = objEightPaper_.transform.FindChild("Paper" + (i + 1).ToString()).gameObject; }

		//ファイルの名前指定
		fileName_ = "screenshot.png";

		// Reads the screenshot back from where CaptureScreenshot(fileName_) is expected to write
		// it: under persistentDataPath on iPhone and Android, and by the bare relative name
		// elsewhere.
		filePath_ = Application.persistentDataPath + "/" + fileName_;

		//プラットフォームを判別
		switch (Application.platform)
		{
			case RuntimePlatform.IPhonePlayer:
				filePath_ = Application.persistentDataPath + "/" + fileName_;
				break;
			case RuntimePlatform.Android:
				filePath_ = Application.persistentDataPath + "/" + fileName_;
				break;
			default:
				filePath_ = fileName_;
				break;
		}

		//フェードを設定
		nowFadeType_ = FADETYPE.Defalte;
		nowExeFadeType_ = FADETYPE.Defalte;

		//八等分の表示を消す
		objEightPaper_.SetActive(false);

		//処理を始めた時間
		fadeStartTime_ = 0.0f;

		//移動する所要時間
		fadeExeSecond_ = 0.1f;

		//８等分カウント
		eightPaper_PaperCount_ = 0;
	}

	// Update is called once per frame
	void Update()
	{
		switch (nowExeFadeType_)
		{
			case FADETYPE.ScreenSet:
				break;
			case FADETYPE.EightPaper:
				fadeStartTime_ += Time.deltaTime;
				if (eightPaper_PaperCount_ < 8)
				{
					//処理開始
					if (fadeStartTime_ >= fadeExeSecond_ * eightPaper_PaperCount_)
					{
						//とりあえず処理開始
						objPaper[8 - (eightPaper_PaperCount_ + 1)].GetComponent<CmpAdventureEightPaper>().ExeStart();
						eightPaper_PaperCount_++;
					}
				}
				else
				{
					// Only objPaper[0], the last strip started, is checked before the strips are
					// reset, hidden and the main sequence continues.
					if (objPaper[0].GetComponent<CmpAdventureEightPaper>().exeFlag == false)
					{
						//画面をやめる
						nowExeFadeType_ = FADETYPE.Defalte;
						nowFadeType_ = FADETYPE.Defalte;

						for(int i = 0; i < 8; i++)
						{ objPaper[i].GetComponent<CmpAdventureEightPaper>().ScaleReset(); }

						GameObject.Find("RootObject/Script").GetComponent<CmpAdventureMain>().NextExe();
						objEightPaper_.SetActive(false);
					}
				}
				break;
		}
	}

	//フェード設定
	public void SetFade(FADETYPE _fadePat)
	{
		switch (_fadePat)
		{
			case FADETYPE.Defalte:
				GameObject.Find("RootObject/Script").GetComponent<CmpAdventureMain>().NextExe();
				break;
			//スクリーンショットを撮る
			case FADETYPE.ScreenSet:
				StartCoroutine(SetScreenShot(_fadePat));
				break;

			//八等分
			case FADETYPE.EightPaper:
				if (nowFadeType_ == FADETYPE.EightPaper)
				{
					//既に取っていた場合
					SetEightPaper();
				}
				else
				{
					//取っていない場合
					StartCoroutine(SetScreenShot(_fadePat));
				}
				break;
		}
	}

	//スクリーンショットの処理
	IEnumerator SetScreenShot(FADETYPE _fadePat)
	{
		//フレームの終わりまで待つ
		yield return new WaitForEndOfFrame();
		Application.CaptureScreenshot(fileName_);

		//1.5秒待つ
		yield return new WaitForSeconds(1.5f);

		//スクショ読み込み
		WWW www = new WWW("file://" + filePath_);
		yield return www;
		screenShotTexture_ = www.texture;

		switch (_fadePat)
		{
			//スクリーンショットを撮る
			case FADETYPE.ScreenSet:
				nowFadeType_ = FADETYPE.Defalte;
				GameObject.Find("RootObject/Script").GetComponent<CmpAdventureMain>().NextExe();
				break;

			//八等分
			case FADETYPE.EightPaper:
				SetEightPaper();
				break;
		}
	}

	//八等分処理をセット
	private void SetEightPaper()
	{
		// The first call only prepares and shows the strips and continues the sequence; a later
		// call resets the counters and starts the animation in Update.
		if (nowFadeType_ != FADETYPE.EightPaper)
		{
			//オブジェクトを見えるようにする
			objEightPaper_.SetActive(true);

			//スクリーンショットを載せる
			for(int i = 0; i < 8; i++)
			{
				// Integer division sets the strip width: a 1024 px wide texture gives 128 px
				// strips at x = 0, 128, … 896. A width not divisible by 8 drops the leftover
				// pixels on the right.
				objPaper[i].gameObject.GetComponent<UI2DSprite>().sprite2D = Sprite.Create(screenShotTexture_, new Rect(screenShotTexture_.width / 8 * i, 0.0f, screenShotTexture_.width / 8, screenShotTexture_.height), Vector2.zero);
			}

			//八等分にフェードを設定
			nowFadeType_ = FADETYPE.EightPaper;

			//フェードの処理を次へ
			GameObject.Find("RootObject/Script").GetComponent<CmpAdventureMain>().NextExe();
		}
		else
		{
			//既にとっていた場合はここを用いる
			nowExeFadeType_ = nowFadeType_;

			//八等分の処理のリセット
			fadeStartTime_ = 0.0f;
			eightPaper_PaperCount_ = 0;
		}
	}
}
