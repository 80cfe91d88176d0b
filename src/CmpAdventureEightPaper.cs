/*
 * Shrinks this object's x scale from 1 to 0 over one second after ExeStart, and exeFlag reports
 * whether the shrink is still running.
 */
using UnityEngine;

/**
 * 8頁コミックの横の黒線を動かす処理
 */
public class CmpAdventureEightPaper : MonoBehaviour {

	private Vector3 scale_;
	private float startTime_;
	private float exeSecond_;
	private	bool exeFlag_;

	public bool exeFlag{get{return this.exeFlag_;}}

	// Use this for initialization
	void Start () {
		startTime_	= 0;
		exeSecond_	= 1.0f;
		exeFlag_	= false;
	}
	
	// Update is called once per frame
	void Update () {
	
		if(exeFlag_)
		{
			scale_.x = Mathf.Lerp (1.0f , 0 , startTime_/exeSecond_);

			startTime_ += Time.deltaTime;
			if(startTime_ >= exeSecond_)
			{
				scale_.x = 0;

				exeFlag_ = false;
			}

			transform.localScale = scale_;
		}
	}

	/** 実行したときに初めから実行するとき */
	public void ExeStart()
	{
		exeFlag_ = true;
		startTime_ = 0;

		scale_	= new Vector3(1,1,1);
		transform.localScale = scale_;
	}

	/** 実行中のスケールを初めのスケールに変換する */
	public void ScaleReset()
	{
		// Restores full scale but leaves exeFlag_ unchanged, so a running shrink continues on the
		// next frame.
		scale_= new Vector3(1,1,1);
		transform.localScale = scale_;
	}
}
