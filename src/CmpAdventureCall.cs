/*
 * Test driver that starts an adventure under UI Root with fixed data and id, accepts every tap
 * through tapDelegate_, and logs when the adventure ends.
 */
using UnityEngine;

/**
 * アドベンチャー呼び出しファイル(非同期処理のテストクラス)
 */
public class CmpAdventureCall : MonoBehaviour
{
	
	public CmpAdventureCall ()
	{
	}

	private bool stopFlag_ = false;
	private CmpAdventureMain cmpAdv_;
	
	//呼び出し
	private void Start()
	{
		GameObject obj = GameObject.Find("UI Root");

		cmpAdv_ = AdventureCall.CallAdventure(obj,"DataBase/Adventure","500",null);

		cmpAdv_.tapDelegate_ = delegate(int _index)
		{
			return true;
		}
		;

		cmpAdv_.endDelegate_ = delegate ()
		{
			TraceLogUtility.Log("End");
			
		}
		;
	}

	//マウスは実装専用
	private void Update()
	{
		// Resumes only while stopFlag_ is set and the left button is pressed, then clears the flag
		// so each click resumes once.
		if(stopFlag_ && Input.GetMouseButtonDown(0))
		{
			cmpAdv_.gameObject.SetActive(true);
			cmpAdv_.NextStart();	//記述を読みに行く

			stopFlag_ = false;
		}
	}
}
