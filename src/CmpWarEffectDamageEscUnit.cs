/*
 * Flings a fragment away for 0.3 s. SetType picks its heading, sets the sprite from the field's
 * species unless that is WILDCARD, and moves it 0.4 units at once. Update then spins it at a
 * random rate and moves it along the heading at speed_ per second until the timer expires and it
 * destroys itself.
 */
using UnityEngine;

public class CmpWarEffectDamageEscUnit : MonoBehaviour {

	private float vector_;
	private float rotate_ = 200.0f;
	private float speed_ = 1.0f;

	private TimeKeeper timer_;

	// Use this for initialization
	void Start () {
		transform.Rotate( new Vector3(0.0f, 0.0f, (float)Random.Range(0, 360)));
		rotate_ = Random.Range(-200.0f, 200.0f);
		timer_ = new TimeKeeper();
	}

	// Update is called once per frame
	void Update () {
		transform.Rotate( new Vector3(0.0f, 0.0f, Time.deltaTime * rotate_));

		Fly (speed_ * Time.deltaTime);
		if( timer_.CheckPassageSeconds(0.3f) )
		{
			Destroy(this.gameObject);
		}
	}

	void Fly( float _move ){
		Vector3 pos = transform.localPosition;
		pos.x += Mathf.Cos( Mathf.Deg2Rad * vector_) * _move;
		pos.y += Mathf.Sin( Mathf.Deg2Rad * vector_) * _move;
		transform.localPosition = pos;
	}

	public void SetType(CmpWarBattleField _field){

		Sprite tmp = null;
		// The int overload of Random.Range excludes its max, so the heading is 100 to 210 degrees
		// in steps of 10, pointing leftward from +x.
		vector_ = Random.Range(10, 22) * 10;
		if (_field.GetSpecies() != UnitParam.SPECIES.WILDCARD)
		{
			tmp = WarResourceLoader.GetInstance().spr_group_enemy_[_field.GetSpecies()];
			Singleton<LayerManager>.instance.ChangeSprite(gameObject, tmp, RCATEGORY.War);
		}
		Fly (0.4f);
	}
}
