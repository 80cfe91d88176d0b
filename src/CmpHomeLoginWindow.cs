/*
 * Types out up to three login messages (a day count, a bonus text and a friend text) into three
 * labels, one character each time readSpeed_ has passed, and then waits for a tap before handing
 * control back to the home scene. SetText stores the strings in both saveReadText_ and readText_,
 * and moves one label when the other text is empty. OnEnable copies the saved strings back into
 * readText_, so each activation types them again from the start. Update runs a Begin, Read, End
 * phase machine. A tap during Read sets skipLogin_, so the rest of the text is emitted in a single
 * frame, and a '△' character places an arrow sprite beside the current line.
 */
using UnityEngine;

public class CmpHomeLoginWindow : MonoBehaviour
{
    /// <summary>
    /// Wrap threshold for breakLine_. The check is stringNum_ &gt; 25, so it fires before the 27th
    /// character of a line. Only the arrow's vertical offset uses this counter; no newline is put
    /// into the label text.
    /// </summary>
    private const int stringNumMax_ = 25;
    private enum Phase{
        Begin = 0,
        Read,
        End
    }

    private enum TextType {
        Day = 0,
        Bonus,
        Friend
    }

    [SerializeField]
    private GameObject textTopArrow_;
    /// <summary>
    /// Most recently placed arrow. Each further arrow is cloned from it and takes its z position
    /// and name.
    /// </summary>
    private GameObject textTopArrowNow_;
    [SerializeField]
    private GameObject loginLastArrow_;

    [SerializeField] private UILabel readDay_;
    [SerializeField] private UILabel readBonus_;
    [SerializeField] private UILabel readFriend_;

    [SerializeField] private float readSpeed_ = 0.1f;


    private Phase phase_;
    private string writeText_;
    /// <summary>
    /// Consumed from the front while typing. saveReadText_ keeps the full strings so that OnEnable
    /// can restore them. Indexes follow TextType: 0 is the day, 1 the bonus, 2 the friend text.
    /// </summary>
    private string[] readText_ = new string[3];
    private string[] saveReadText_ = new string[3];
    private UILabel[] readTextLabel_ = new UILabel[3];
	/// <summary>
	/// Index of the string and label being typed. When it reaches readTextLabel_.Length (3),
	/// reading ends.
	/// </summary>
	private int readTextCount_;
	/// <summary>
	/// Accumulates Time.deltaTime. A character is emitted once it reaches readSpeed_, and it is
	/// reset after every character.
	/// </summary>
	private float readTime_;

    private GameObject homeSceneObj_;

    private int fontSize_;
    private Vector2 arrowSize_;

    /// <summary>
    /// Number of wraps counted in the current label, used to push later arrows down by whole lines.
    /// </summary>
    private int breakLine_;
    private int stringNum_;
    /// <summary>
    /// Set by a tap during Read. It keeps the do-while loop in Update running until every string is
    /// typed within one frame.
    /// </summary>
    private bool skipLogin_;
    
    /// <summary>
    /// Index 0 is always the serialized textTopArrow_ template; any later entries are clones made
    /// for extra '△' marks.
    /// </summary>
    private System.Collections.Generic.List<GameObject> arrowList_ = new System.Collections.Generic.List<GameObject>();

    public UISprite lineCenter_;

    private void OnEnable()
    {
        skipLogin_ = false;

        readTextLabel_[0] = readDay_;
        readTextLabel_[1] = readBonus_;
        readTextLabel_[2] = readFriend_;

        // Restores the strings that the previous run consumed, so re-enabling the window types the
        // same messages again.
        readText_[0] = saveReadText_[0];
        readText_[1] = saveReadText_[1];
        readText_[2] = saveReadText_[2];

        readTextCount_ = 0;
        readTime_ = 0.0f;
		
		// May be null if no object exists at that path; the End phase checks for this before
		// returning to the home scene.
		homeSceneObj_ = GameObject.Find("/RootObject/Script");

        textTopArrow_.SetActive(false);
		loginLastArrow_.SetActive(false);
		phase_ = Phase.Begin;

        // arrowSize_ is cached from the template arrow and used to shift every arrow half its
        // width left and half its height up.
        UISprite spr = textTopArrow_.GetComponent<UISprite>();
        arrowSize_ = spr.localSize;
        fontSize_ = readTextLabel_[0].fontSize;

        // The loop starts at 1 so the template at index 0 is not destroyed; the list is then
        // rebuilt holding only the template.
        for (int i = 1; i < arrowList_.Count; i++)
        {
            Destroy(arrowList_[i]);
        }

        arrowList_.Clear();
        arrowList_.Add(textTopArrow_);

        for (int i = 0; i < readTextLabel_.Length; i++)
        {
            readTextLabel_[i].text = string.Empty;
        }

        // The centre line is shown only when both the bonus and the friend texts are non-empty.
        if (string.IsNullOrEmpty(saveReadText_[2]) == false && string.IsNullOrEmpty(saveReadText_[1]) == false)
        {
            lineCenter_.enabled = true;
        }
        else {
            lineCenter_.enabled = false;
        }
	}

	// Use this for initialization
	private void Start ()
    {
		
	}

	// Update is called once per frame
	private void Update ()
    {
        switch (phase_)
        {
            case Phase.Begin:
                // Resets the per-line state only. readTextCount_ is left unchanged, so reading
                // resumes at the current string.
                writeText_ = string.Empty;
                stringNum_ = 0;
                breakLine_ = 0;

                for (int i = 0; i < readTextLabel_.Length; i++) {
                    readTextLabel_[i].text = string.Empty;
                }

                phase_ = Phase.Read;
                break;

            case Phase.Read:
                {
                    //====  テキストウィンドウ表示  ====//

                    do {
                        // Added on every loop pass. While skipping, the timer is bypassed anyway,
                        // because skipLogin_ alone lets a character through.
                        readTime_ += Time.deltaTime;    //表示文をまとめるためのカウント.

                        if (readTextLabel_.Length > readTextCount_)
                        {
                            //====  テキスト送り  ====//

                            if (readTime_ >= readSpeed_ || skipLogin_ == true)
                            {
                                // An empty string emits nothing; the completion check below then
                                // advances to the next string.
                                if(readText_[readTextCount_].Length > 0)
                                {
                                    //====  改行チェック  ====//

                                    //改行文字を使用するとフォントのフォルトがずれるため, 自分で改行する様にする.
                                    if (readText_[readTextCount_][0] == '\n' || stringNum_ > stringNumMax_) {
                                        stringNum_ = 0;
                                        breakLine_++;
                                    }

                                    // The '△' marker is removed and never shown. The character
                                    // after it is typed in the same step.
                                    if (readText_[readTextCount_][0] == '△') {
                                        //矢印表示
                                        if (textTopArrow_.activeInHierarchy == false)
                                        {
                                            textTopArrow_.SetActive(true);

                                            //各行の文字の大きさを参照して, 位置を調節する.
                                            fontSize_ = readTextLabel_[readTextCount_].fontSize;
                                            // First arrow: x is the label x minus half the arrow
                                            // width, and y is the label y minus half the font size
                                            // (integer division) plus half the arrow height. For
                                            // example, a label at (0,100), font size 24 and a
                                            // 20x20 arrow give (-10, 98). This branch ignores
                                            // breakLine_.
                                            textTopArrow_.transform.localPosition = new Vector3(readTextLabel_[readTextCount_].transform.localPosition.x - arrowSize_.x / 2, readTextLabel_[readTextCount_].transform.localPosition.y - fontSize_ / 2 + arrowSize_.y / 2, textTopArrow_.transform.localPosition.z);
                                            textTopArrowNow_ = textTopArrow_;
                                        }
                                        else {
                                            GameObject arrow = null;
                                            fontSize_ = readTextLabel_[readTextCount_].fontSize;

                                            // Setting transform.parent keeps the world transform,
                                            // so the local scale is forced back to one after
                                            // reparenting.
                                            arrow = Instantiate(textTopArrowNow_) as GameObject;
                                            arrowList_.Add(arrow);
                                            arrow.transform.parent = gameObject.transform;
                                            arrow.transform.localScale = Vector3.one;
                                            // Later arrows also drop by (fontSize + spacingY) *
                                            // breakLine_. For example, label y 100, font size 24,
                                            // spacing 4, two wraps and arrow height 20 give 100 -
                                            // (12 + 56) + 10 = 42.
                                            arrow.transform.localPosition = new Vector3(readTextLabel_[readTextCount_].transform.localPosition.x - arrowSize_.x / 2, readTextLabel_[readTextCount_].transform.localPosition.y - (fontSize_ / 2 + ((fontSize_ + readTextLabel_[readTextCount_].spacingY) * breakLine_)) + arrowSize_.y / 2, textTopArrowNow_.transform.localPosition.z);
                                            arrow.name = textTopArrowNow_.name;
                                            textTopArrowNow_ = arrow;
                                        }

                                        readText_[readTextCount_] = readText_[readTextCount_].Remove(0, 1);
                                    }

                                    writeText_ += readText_[readTextCount_][0];
                                    readText_[readTextCount_] = readText_[readTextCount_].Remove(0, 1);

                                    // The label's text always holds the whole string: the typed
                                    // part, then the markup tag, then the untyped remainder. Only
                                    // the position of the tag moves as typing proceeds.
                                    readTextLabel_[readTextCount_].text = writeText_ + "[00000000]" + readText_[readTextCount_];

                                    stringNum_++;

                                    readTime_ = 0.0f;

                                    // The text sound plays once per character; while skipping,
                                    // every remaining character plays it within the same frame.
                                    SoundResource.SE_COMMON_TYPE se = SoundResource.SE_COMMON_TYPE.TEXT;
                                    Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(se));
                                }
                            }
                        }
                        
                        //入力完了したら次のテキストへ.
                        if (readText_.Length > readTextCount_ && readText_[readTextCount_].Length <= 0 && readTextLabel_.Length >= readTextCount_)
                        {
                            readTextCount_++;

                            writeText_ = string.Empty;
                            breakLine_ = 0;
                            stringNum_ = 0;

                            // After the third string, the last arrow is shown and the phase
                            // switches to End. The return skips this frame's tap checks.
                            if (readTextLabel_.Length <= readTextCount_)
                            {
                                loginLastArrow_.SetActive(true);
                                phase_ = Phase.End;
                                return;
                            }
                        }
                    } while (skipLogin_);

                    //====  タップ情報  ====//
                    if (Input.GetMouseButtonDown(0))
                    {
                        skipLogin_ = true;
                    }

                    if (Input.touchCount > 0)
                    {
                        Touch touch = Input.GetTouch(0);
                        if (touch.phase == TouchPhase.Began)
                        {
                            skipLogin_ = true;
                        }
                    }

                }
                break;

            case Phase.End:
                {
                    //未表示の文があれば次の文を表示
			        if(readTextLabel_.Length > readTextCount_)
			        {
				        loginLastArrow_.SetActive(false);
				        phase_ = Phase.Read;
			        }

			        //クリックされたらHomeに戻る
                    #region Touch関連
                    if(Input.GetMouseButtonDown(0))
			         {
				        // If the script object or its CmpHomeScene is missing, the tap does
				        // nothing and the window stays open. Otherwise the window deactivates
				        // itself, and the next OnEnable resets it.
				        if(homeSceneObj_ != null)
				        {
					        CmpHomeScene homeScene = homeSceneObj_.GetComponent<CmpHomeScene>();
					        if(homeScene != null)
                            {
                                SoundResource.SE_COMMON_TYPE se = SoundResource.SE_COMMON_TYPE.BUTTON;
						        Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(se));
						        homeScene.TapLoginPanel();
						        gameObject.SetActive(false);
					        }
				        }
			        }

			        // Touch path mirroring the mouse click above.
			        if(Input.touchCount > 0)
			        {
				        Touch touch = Input.GetTouch(0);
				        if(touch.phase == TouchPhase.Began)
				        {
					        if(homeSceneObj_ != null)
					        {
						        CmpHomeScene homeScene = homeSceneObj_.GetComponent<CmpHomeScene>();
						        if(homeScene != null)
						        {
                                    SoundResource.SE_COMMON_TYPE se = SoundResource.SE_COMMON_TYPE.BUTTON;
                                    Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(se));
							        homeScene.TapLoginPanel();
							        gameObject.SetActive(false);
						        }
					        }
				        }
                    }
                    #endregion
                }
                break;
        }
	}

    /// <summary>ログインメッセージの設定.  </summary>
    public void SetText(int _day, string _bonusText, string _friendText)
    {
        // A day of -1 means there is no day line, so the string is empty. Otherwise the day is
        // wrapped, so that 3 becomes "【3日目】". Writing readText_ as well lets typing start without
        // re-enabling the window.
        saveReadText_[(int)TextType.Day] = readText_[(int)TextType.Day] = (_day == -1 ? string.Empty : "【" + _day + "日目】");
        saveReadText_[(int)TextType.Bonus] = readText_[(int)TextType.Bonus] = _bonusText;
        saveReadText_[(int)TextType.Friend] = readText_[(int)TextType.Friend] = _friendText;

        SetTextPosition();
    }

    /// <summary>
    /// When exactly one of the bonus and friend texts is empty, the other label's y is set to half
    /// its measured text height (a height of 60 gives y 30); x and z are kept. When both are empty,
    /// both labels are moved, using empty strings.
    /// </summary>
    private void SetTextPosition()
    {
        TraceLogUtility.Log("/*/*/*/--------------" + saveReadText_[(int)TextType.Bonus] + "---");
        if (string.IsNullOrEmpty(saveReadText_[(int)TextType.Bonus]) == true)
        {
            Vector2 textSize = CmpAdventureMainWindowText.GetTextSize(saveReadText_[(int)TextType.Friend], readFriend_.fontSize);
            Vector3 position = readFriend_.transform.localPosition;
            position.y = textSize.y / 2;
            readFriend_.transform.localPosition = position;
        }

        TraceLogUtility.Log("/*/*/*/--------------" + saveReadText_[(int)TextType.Friend] + "---");
        if (string.IsNullOrEmpty(saveReadText_[(int)TextType.Friend]) == true)
        {
            Vector2 textSize = CmpAdventureMainWindowText.GetTextSize(saveReadText_[(int)TextType.Bonus], readBonus_.fontSize);
            Vector3 position = readBonus_.transform.localPosition;
            position.y = textSize.y / 2;
            readBonus_.transform.localPosition = position;
        }
    }
}
