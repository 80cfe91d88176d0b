/*
 * Moves a number through three states. It rises at MOVE_NUM_UP units per second for TIME_NUM_UP
 * ms, holds for TIME_WAIT ms, then stays in END, which isEnd reports.
 */
using UnityEngine;

public class CmpWarDamageNum : MonoBehaviour {
	public int TIME_NUM_UP = 100;
	public int TIME_WAIT = 300;
	
	public float MOVE_NUM_UP = 3.0f;
	
	
	private enum STATE
	{
		UP,
		WAIT,
		END,
	}
	
	private float counter_;
	
	
	private STATE state_;
	
	
	
	// Use this for initialization
	void Start () {
		state_ = STATE.UP;
	}
	
	// Update is called once per frame
	void Update () {
		switch(state_)
		{
		case STATE.UP:
			counter_ += Time.deltaTime;
			// Times are in milliseconds and are scaled by 0.001 to compare with deltaTime seconds.
			// With 100, the rise lasts just over 0.1 s.
			if(TIME_NUM_UP * 0.001f < counter_)
			{
				counter_ = 0.0f;
				state_ = STATE.WAIT;
			}
			
			Vector3 pos = transform.localPosition;
			pos.y += Time.deltaTime * MOVE_NUM_UP;
			transform.localPosition = pos;
			break;
			
		case STATE.WAIT:
			counter_ += Time.deltaTime;
			if(TIME_WAIT * 0.001f < counter_)
			{
				counter_ = 0.0f;
				state_ = STATE.END;
			}
			break;

		default:
			counter_ = 0.0f;
			break;
		}
	}
	
	public bool isEnd()
	{
		return (state_ == STATE.END);
	}
}
