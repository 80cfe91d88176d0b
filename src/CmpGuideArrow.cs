/*
 * Animates a guide arrow that slides left, slowing each frame, and snaps back after passing x =
 * -70. It hides itself after three passes. Run aligns the arrow to a target's height and restarts
 * it.
 */
using UnityEngine;

public class CmpGuideArrow : MonoBehaviour
{
	const int MOVE_X = -70;
	const int SPEED = 10;

	int animeCount_ = 0;
	int speed_x_;

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		if (animeCount_ < 3)
		{
			Vector3 pos = transform.localPosition;
			pos.x -= speed_x_;

			if (speed_x_ > 1)	speed_x_ -= 1;

			// Starting at speed 10 it moves 10, 9, ... 2 and then 1 per frame, reaching -70 on the
			// 25th frame.
			if (pos.x <= MOVE_X)
			{
				pos.x = 0;
				
				// 開始と終了を分かりやすく表示するため
				animeCount_++;

				speed_x_ = SPEED;
				
				if (animeCount_ == 3)			gameObject.SetActive(false);
			}
			
			transform.localPosition = pos;
		}
	}

	/// <summary>
	/// ガイド矢印の表示
	/// </summary>
	public void Run(GameObject _target)
	{
		gameObject.SetActive(true);
		
		transform.localPosition = Vector3.zero;

		Vector3 pos = new Vector3();
		pos.x = transform.position.x;
		pos.y = _target.transform.position.y;
		transform.position = pos;

		animeCount_ = 0;
		speed_x_ = SPEED;
	}
}
