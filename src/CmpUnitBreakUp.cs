/*
 * Bursts a unit into breakUpObjectCount_ fragments: it clones prefab_ as children, gives each the
 * sprite_ and a random direction inside an angle band chosen by type_, and sets up each fragment's
 * CmpBreakUpBlownOff. Fragments start hidden and are revealed after random per-fragment delays
 * measured from one TimeKeeper stamp. Callers either call StartAnimation directly, or call Setup,
 * which makes the next Update start the animation with Left. Three seconds after the start, the
 * object is handed to DestroyObject and Update stops working.
 */
using UnityEngine;

/// <summary>
/// 状態異常表示実態クラス(破片切り替え延長)
/// </summary>
public class CmpUnitBreakUp : MonoBehaviour  {

    public enum Direction
    {
        Left = 0,
        Down,
        Right,
        Up,
    }

    public CmpBreakUpBlownOff.Type type_;

    public GameObject prefab_;
	public Sprite sprite_;
	public int breakUpObjectCount_;

    private GameObject[] breakUpItems_;
    /// <summary>
    /// Reveal delay in milliseconds for each fragment; it is set to -1 once that fragment is shown,
    /// so each fragment is activated only once.
    /// </summary>
    private int[] startTimeList_;
    private bool isActive_;
    private float minAngle_;
    private float maxAngle_;
    private Direction direction_;

    private TimeKeeper timeKeeper_;

    /// <summary>
    /// Set by Setup and consumed by the next Update, which starts the animation.
    /// </summary>
    private bool isInit_;

    void OnDestroy()
    {
        // オブジェクトの削除
        if (breakUpItems_ != null)
        {
            for (int index = 0; index < breakUpItems_.Length; index++)
            {
                breakUpItems_[index] = null;
            }
            breakUpItems_ = null;
        }

        startTimeList_ = null;

        timeKeeper_ = null;
    }

    void Awake()
    {
        if (prefab_ == null)
        {
            TraceLogUtility.ErrorLog("CmpUnitBreakUp#Awake Not Found Prefab.");
        }

        isActive_ = false;
        timeKeeper_ = new TimeKeeper();

        isInit_ = false;
    }

    void Start () {

	}

    /// <summary>
    /// (テスト用)初期化
    /// </summary>
    public void Setup(int _damageAmount)
    {
        isInit_ = true;
        breakUpObjectCount_ = _damageAmount;
    }

    /// <summary>
    /// アニメーション開始
    /// </summary>
    public void StartAnimation(Direction _direction) {
        this.direction_ = _direction;

        SetAngle(direction_);

		// Both arrays are sized by the fragment count; with a count of 0 no fragments are made,
		// but the timer still runs and the object is still removed.
		breakUpItems_ = new GameObject[breakUpObjectCount_];

        startTimeList_ = new int[breakUpObjectCount_];
        //破片の作成
        for (int index = 0; index < breakUpItems_.Length; index++)
        {
            this.breakUpItems_[index] = Instantiate(prefab_) as GameObject;
            breakUpItems_[index].transform.parent = gameObject.transform;

			//スプライトの設定
			SpriteRenderer spriteRenderer = breakUpItems_[index].GetComponent<SpriteRenderer>();
			spriteRenderer.sprite = sprite_;

            CmpBreakUpBlownOff breakUpItem = breakUpItems_[index].GetComponent<CmpBreakUpBlownOff>();


            Vector3 randomVector = CreateRandomVector();

            //ターゲット/開始地点/終端点
            breakUpItem.targetPos_ = transform.position;
            // startingPoint_ is the unit vector and anchorPoint_ is 20 times the same vector, so
            // the fragment's direction equals randomVector. targetPos_ is this object's world
            // position, which MockPhysics uses as its fade and removal height.
            breakUpItem.startingPoint_ = randomVector * 1f;
            breakUpItem.anchorPoint_ = randomVector * 20f;

            //疑似物理演算用
            breakUpItem.speed_= 10f;
            breakUpItem.deceleration_ = 0.02f;

            breakUpItem.type_ = this.type_;
            // Initialize runs now so direction and speed are ready; Start on the fragment will run
            // it again when the fragment is activated.
            breakUpItem.Initialize();

            breakUpItems_[index].transform.localPosition = breakUpItem.startingPoint_;
            breakUpItems_[index].SetActive(false);
            // The coefficient steps by 72 per index, so fragments get different delay ranges.
            startTimeList_[index] = RandomStartTime(index * 72);
        }

        isActive_ = true;

        timeKeeper_.SetTime();
    }

    int RandomStartTime(int _coefficient) {
        // The upper bound is 20 plus floor(sin(...) * 200), which lies between -180 and 220
        // depending on the coefficient passed through CommonUtility.Ragian.
        int innerRange = 20 + Mathf.FloorToInt(Mathf.Sin(CommonUtility.Ragian(_coefficient)) * 200f);
        int startTime = UnityEngine.Random.Range(0, innerRange);
        return startTime;
    }

    void Update () {

        if (this.isInit_)
        {
            this.StartAnimation(Direction.Left);
            this.isInit_ = false;
        }

        //稼働状態でない場合はリターン
        if (this.isActive_ == false)
        {
            return;
        }
       
        if (timeKeeper_ != null)
        {
            if (this.startTimeList_ != null)
            {
                for (int index = 0; index < this.startTimeList_.Length; index++)
                {
                    // A fragment becomes eligible once CheckPassageMillis reports its delay has
                    // passed since the stamp set in StartAnimation.
                    if (timeKeeper_.CheckPassageMillis(this.startTimeList_[index]))
                    {
                        // The -1 marker skips fragments that are already shown.
                        if (this.startTimeList_[index] != -1)
                        {
                            this.breakUpItems_[index].SetActive(true);
                            this.startTimeList_[index] = -1;
                        }
                    }
                }
            }

            //3秒以上で時限破棄
            if (timeKeeper_.CheckPassageSeconds(3))
            {
                // After three seconds the whole burst goes away, and isActive_ stops further
                // Update work.
                this.DestroyObject();
                isActive_ = false;
            }
        }

    }

    /// <summary>
    /// Only type_ picks the band: Straight spreads over 225–330 and MockPhysics over the narrower
    /// 240–300.
    /// </summary>
    void SetAngle(Direction _direction)
    {
        //放射線型
        if (type_ == CmpBreakUpBlownOff.Type.Straight)
        {
            minAngle_ = 225f;
            maxAngle_ = 330f;
        }else if( type_ == CmpBreakUpBlownOff.Type.MockPhysics){
            minAngle_ = 240f;
            maxAngle_ = 300f;
        }
    }

	Vector3 CreateRandomVector()
	{
		Vector3 retVector = new Vector3(0,0,0);

		float minAngle = minAngle_;
        float maxAngle = maxAngle_;

        // A random angle in the band, kept below 360 by the modulo.
        float angle = UnityEngine.Random.Range(minAngle, maxAngle) % 360;

		// The value is converted by CommonUtility.Ragian before the sine and cosine; y takes the
		// negated sine.
		float y = -1f * Mathf.Sin(CommonUtility.Ragian(angle));
		float x = 1f * Mathf.Cos(CommonUtility.Ragian(angle));
        
		retVector.x = x;
		retVector.y = y;

		// Cosine and sine already give length 1, so normalizing changes the vector only by float
		// error.
		return Vector3.Normalize(retVector);
	}
}
