/*
 * Turns a damage value into a stream of ball objects spawned at this object's position. SetDamage
 * fixes the count at damage / 150 + 1. Once counter_ passes 0.05 s, Update spawns one ball per
 * frame and destroys this emitter after the last one. Each ball's arrival callback forwards to
 * barDamageStartDelegate.
 */
using UnityEngine;

public class CmpWarDamage : MonoBehaviour {
	public enum TYPE
	{
		red,
		blue,
	}

	public float TEXT_WIDTH = 0.5f;
	
	public delegate void OnBarDamageStart();
	public OnBarDamageStart barDamageStartDelegate;
	
	private float multiply_;
	
	private int damageIndex_;
	private int obj_num_;

	private TYPE type_;
	
	private float counter_;

    // Use this for initialization
    void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		counter_ += Time.deltaTime;

		if (counter_ > 0.05f)
		{//連続的に
			MakeNum();

			//ボールのオブジェクトが無くなったら消える
			if (damageIndex_ >= obj_num_)
			{
				Destroy(this.gameObject);
			}
		}
	}

	public void SetDamage( int _damage, float _mul, TYPE _type)
	{
		damageIndex_ = 0;
		// Integer division: 450 damage gives 4 balls, and any damage below 150, including 0, still
		// gives one.
		obj_num_ = _damage / 150 + 1;
		type_ = _type;
		// Example: _mul 3 gives 1.5, and _mul 1 gives 0.5, which is raised to 1.0.
		multiply_ = _mul * 0.5f;

		//最低1.0、最高2.0まで
		if(multiply_ < 1.0f){
			multiply_ = 1.0f;
		}else if(multiply_ > 2.0f){
			multiply_ = 2.0f;
		}

		counter_ = 0.0f;
	}

	private void MakeNum(){

		GameObject bx_obj_ = WarResourceLoader.GetInstance().obj_ball_;

		GameObject obj = (GameObject)Instantiate( bx_obj_, Vector3.zero, transform.localRotation);
		
		obj.GetComponent< CmpWarBall >().arrivalBallTargetDelegate_ = OnArrivalBallTarget;

		obj.transform.position = transform.position;

		Singleton<LayerManager>.instance.ChangeSprite(obj, WarResourceLoader.GetInstance().spr_war_ball_[type_], RCATEGORY.War);

		damageIndex_++;
	}

	void OnArrivalBallTarget()
	{
		if(barDamageStartDelegate != null)
		{
			barDamageStartDelegate();
		}
	}
}
