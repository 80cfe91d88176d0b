/*
 * Loops a pulsing ring. Scale grows by 2*speed_ per second while alpha falls by 5*speed_ per
 * second, and both reset when scale x passes 1.5. With speed_ 1, a cycle takes 0.25 s.
 */
using UnityEngine;

public class CmpWarEffectAse : MonoBehaviour {

	public int speed_ = 1;

	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {
		Vector3 pos = transform.localScale;
		pos.x += Time.deltaTime * 2.0f * speed_;
		pos.y += Time.deltaTime * 2.0f * speed_;

		Color col = GetComponent<SpriteRenderer>().color;

		col.a -=  Time.deltaTime * 5.0f * speed_;
		if (col.a < 0.0f)
		{
			col.a = 0.0f;
		}

		if (pos.x > 1.5f)
		{
			pos.x = 1.0f;
			pos.y = 1.0f;
			col.a = 1.0f;
		}

		transform.localScale = pos;
		GetComponent<SpriteRenderer>().color = col;
	}

}
