/*
 * A generic result window with a title, main text and up to two optional error lines; closing
 * restores the scene's icon touch and destroys it.
 */
using UnityEngine;

public class CmpPresentBoxResultWindow : CmpUIWindow
{
	public UILabel label_title_;

	public GameObject objErrorText1_;
	public GameObject objErrorText2_;

	void Start()
	{

	}

	void Update()
	{

	}

	/// <summary>
	/// An empty error text leaves its panel as it was; a non-empty one shows the panel with that
	/// text. Both error texts must be non-null, since their Length is read.
	/// </summary>
	public void SetText(string _titleText, string _mainText, string _errorText1, string _errorText2 )
    {
		label_title_.text = _titleText;
		windowUISprite_.transform.FindChild("MainText").GetComponent<UILabel>().text = _mainText;
		if (_errorText1.Length > 0)
        {
			objErrorText1_.gameObject.SetActive(true);
			objErrorText1_.transform.FindChild("Label").GetComponent<UILabel>().text = _errorText1;
        }
        if (_errorText2.Length > 0)
        {
			objErrorText2_.gameObject.SetActive(true);
			objErrorText2_.transform.FindChild("Label").GetComponent<UILabel>().text = _errorText2;
        }
    }

	public void TapCloseButton()
	{
		closeFinishDelegate_ = delegate
		{
			CmpPresentBoxSceneMain main = GameObject.Find("RootObject/Script").GetComponent<CmpPresentBoxSceneMain>();
			if (main != null)
			{
				main.SetTouchMainScrollIcon(true);
			}
			Destroy(gameObject);
		};
		Close();
	}
}
