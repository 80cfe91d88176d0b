/*
 * Attack confirmation window for one territory. SetWindowData fills the opponent, reward and cost
 * panels from one TerritoryData, and SetCostData checks the player's food and gold against the
 * cost. Those results are kept in fields and handed to the attack callback on click; each button
 * handler ignores clicks once the window state is Close, then calls its callback and closes.
 */
using UnityEngine;

public class CmpTerritoryAttackWindow : CmpUIWindow
{

    private OnCloseBtn closeBtnCallback_;
    private OnAttackBtn attackBtnCallback_;

	public UIButton buttonAttack_;
    private UISprite spriteButtonAttack_;
	public UIButton buttonBack_;
	public UIButton buttonClose_;

    public CmpWindowOpponentInfo cmpWindowOpponentInfo_;

    public CmpWindowAwardInfo cmpWindowAwardInfo_;

    public CmpWindowCostInfo cmpWindowCostInfo_;

	public GameObject objErrorFood_;
	public GameObject objErrorGold_;

    private bool isFood_;
    private bool isGold_;

    private int costGold_;
    private int costFood_;

	// Use this for initialization
	void Start ()
    {
	
	}


    public void SetWindowData(TerritoryData _territoyData)
    {
        cmpWindowOpponentInfo_.SetOpponentData(_territoyData);
        cmpWindowAwardInfo_.SetAward(_territoyData.enemyData_);
        SetCostData(_territoyData.enemyData_);
    }


    private void SetCostData(TerritoryBaseEnemyData _enemyData )
    {
        cmpWindowCostInfo_.SetFoodValue(_enemyData.costFood_);
        cmpWindowCostInfo_.SetGoldValue(_enemyData.costGold_);

        bool isFood = false;
        bool isGold = false;

        // A resource counts as enough when the holding is at least the cost; 100 food against a
        // cost of 120 is not enough, so objErrorFood_ is shown.
        if (Singleton<UserDataManager>.instance.Food >= _enemyData.costFood_)
        {
            isFood = true;
        }
        if (Singleton<UserDataManager>.instance.Gold >= _enemyData.costGold_)
        {
            isGold = true;

        }

		if (isFood)
		{
			objErrorFood_.SetActive(false);
		}
		else
		{
			objErrorFood_.SetActive(true);
		}

		if (isGold)
		{
			objErrorGold_.SetActive(false);
		}
		else
		{
			objErrorGold_.SetActive(true);
		}

        // Looked up by child name only when not set in the inspector. The button is enabled and
        // its sprite reset whether or not the player can pay, leaving that decision to the attack
        // callback.
        if (buttonAttack_ == null)
        {
            buttonAttack_ = gameObject.FindDeep("btn_window_attack",true).GetComponent<UIButton>();
        }

        if (spriteButtonAttack_ == null)
        {
            spriteButtonAttack_ = gameObject.FindDeep("btn_window_attack", true).GetComponent<UISprite>();
        }

        buttonAttack_.enabled = true;

        spriteButtonAttack_.spriteName = "button_red";

        // Kept so OnClickAttackBtn can report the check and costs without reading the enemy data
        // again.
        isFood_ = isFood;
        isGold_ = isGold;
        costGold_ = _enemyData.costGold_;
        costFood_ = _enemyData.costFood_;
    }


	public void OnClickAttackBtn()
	{
        // Ignores a second click once the window is already closing.
        if (state_ == State.Close) { return; }
        GoogleAnalyticsManager.Instance.LogEvent("行動検証", "大戦>大戦画面>戦闘", "攻撃ボタン押下", 1);
		if (attackBtnCallback_ != null)
		{
			attackBtnCallback_(isFood_,isGold_,costFood_,costGold_);
		}

		Close();

		TraceLogUtility.Log("OnClickAttackBtn");
	}


	public void SetAttackBtnCallback(OnAttackBtn _callback)
	{
		attackBtnCallback_ = _callback;
		TraceLogUtility.Log("SetAttackBtnCallback");
	}

	public void OnClickCloseBtn()
	{
        if (state_ == State.Close) { return; }
        GoogleAnalyticsManager.Instance.LogEvent("行動検証", "大戦>大戦画面>戦闘", "戻るボタン押下", 1);
		if (closeBtnCallback_ != null)
		{
            // The inherited close-finish delegate is cleared only on the path where a close
            // callback is set.
            this.closeFinishDelegate_ = null;
			closeBtnCallback_();
		}

		Close();

		TraceLogUtility.Log("OnClickCloseBtn");
	}


	public void SetCloseBtnCallbck( OnCloseBtn _callback )
	{
		closeBtnCallback_ = _callback;
	}



	public delegate void OnCloseBtn();
	public delegate void OnAttackBtn(bool _isFood, bool _isGold, int _costFood, int _costGold );

}
