/*
 * Opens one of three external web pages, chosen by the inspector-set type_, when the button is
 * clicked. Each branch logs an analytics event first, then builds a Uri from an
 * EXTERNAL.ExternalUrl constant and passes its AbsoluteUri to Application.OpenURL.
 */
using System;
using UnityEngine;

public class CmpExternalButton : MonoBehaviour
{
	public enum ExternalButtonType
	{
		Original,	//!< 原作小説URL
		Commics,	//!< コミックスURL
		Twitter,	//!< 公式ツイッターURL
	};

	public ExternalButtonType type_;

	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	// ボタン押された
	public void OnClickButton()
	{
		// A type_ value outside the three listed members matches no case, so the click does
		// nothing.
		switch( type_ ) {
		case ExternalButtonType.Original:
			ToOriginal ();
			break;
		case ExternalButtonType.Commics:
			ToCommics ();
			break;
		case ExternalButtonType.Twitter:
			ToTwitter ();
			break;
		}
	}

	// 原作
	private void ToOriginal()
	{
		GoogleAnalyticsManager.Instance.LogEvent ("行動検証", "メニュー>その他", "原作小説はこちら", 1);

		// The Uri constructor throws if the constant is not an absolute URI, and then OpenURL is
		// not reached.
		Uri uri = new Uri (EXTERNAL.ExternalUrl.ORIGINAL);
		Application.OpenURL (uri.AbsoluteUri);
	}

	// コミックス
	private void ToCommics()
	{
		GoogleAnalyticsManager.Instance.LogEvent ("行動検証", "メニュー>その他", "コミックスはこちら", 1);

		Uri uri = new Uri (EXTERNAL.ExternalUrl.COMMICS);
		Application.OpenURL (uri.AbsoluteUri);
	}

	// ツイッター
	private void ToTwitter()
	{
		GoogleAnalyticsManager.Instance.LogEvent ("行動検証", "メニュー>その他", "公式Twitterはこちら", 1);

		Uri uri = new Uri (EXTERNAL.ExternalUrl.TWITTER);
		Application.OpenURL (uri.AbsoluteUri);
	}
}
