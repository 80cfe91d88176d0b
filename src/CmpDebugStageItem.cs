/*
 * Debug button bound to a stage data file: Awake throws unless fileName_ is set and a TextAsset of
 * that name exists under the DataBase resources folder, and OnClick hands the file name to
 * clickDelegate_.
 */
using UnityEngine;


public class CmpDebugStageItem : MonoBehaviour
{
	public delegate void OnClickButton(string _fileName);

	public string fileName_;
	public CmpDebugStageItem.OnClickButton clickDelegate_;

	private void OnDestroy()
	{
		clickDelegate_ = null;
	}

	private void Awake()
	{
		if (string.IsNullOrEmpty(fileName_))
		{
			throw new UnityException("Error! File name is not set. [" + gameObject.name + "]");
		}

		TextAsset textAsset = Resources.Load("DataBase/" + fileName_, typeof(TextAsset)) as TextAsset;

		if (textAsset != null)
		{
			// The asset is loaded only to prove it exists and is unloaded right away.
			Resources.UnloadAsset(textAsset);
		}
		else
		{
			throw new UnityException("Error! Not Found StageFile. \"" + fileName_ + "\" [" + gameObject.name + "]");
		}
	}

	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

	public void OnClick()
	{

		if (clickDelegate_ != null)
		{
			clickDelegate_(fileName_);
		}
	}
}
