/*
 * Plays a story adventure and then moves on to another scene. `_Start` picks the story source.
 * After the tutorial has ended, it reads an intent that holds the next-scene choice and a
 * `StoryData`, wraps the converted content list into JSON and loads it. During the tutorial it
 * looks up a scenario id instead. `Loading` builds the adventure and starts the fade.
 * `OnAdventureFinish` then either runs `NextScene`, which removes the intent and loads the chosen
 * scene, or routes the tutorial, which may start a hunt through the API before advancing.
 */
using System.Collections;
using UnityEngine;

public class CmpHuntingStoryScene : CmpBaseScene {

	/// <summary>
	/// Values arrive as ints from the intent and are range-checked against the enum length, so the
	/// members must stay contiguous from 0.
	/// </summary>
	public enum NextSceneType : int {
		HuntingStageSelect = 0,
		Hunting
	}
	public static readonly string INTENT_REQUEST_KEY = "HUNTING_STORY_SCENE";
	public static readonly string INTENT_NEXT_SCENE = "NEXT_SCENE";
	public static readonly string INTENT_DATA = "STORY_DATA";

	public static readonly string TEST_TEXT = "{\"story\":[{\"scenetype\":\"nomal\",\"bgname\":\"\",\"charl_name\":\"chara01\",\"charl_s\":1,\"nametext\":\"名前表示\",\"speaknum\":1,\"winpat\":0,\"maintext\":\"アビリティセット完了\"},{\"scenetype\":\"nomal\",\"bgname\":\"\",\"charl_name\":\"chara01\",\"charl_s\":1,\"nametext\":\"名前表示\",\"speaknum\":1,\"winpat\":0,\"maintext\":\"アビリティセット完了\"}]}";
	/// <summary>
	/// Format pattern for the story array, which `_Start` then wraps in braces to make a JSON
	/// object; for example, a list of `{a},{b}` becomes `{"story":[{a},{b}]}`.
	/// </summary>
	public static readonly string CONVERT_STORY_TEXT = "\"story\":[{0}]";

	
	private CmpAdventureMain cmpAdv_ = null;
	/// <summary>
	/// Set only on the post-tutorial path. `Loading` uses it when it is non-null and otherwise
	/// falls back to `scenarioId_`, and `_OnDestroy` destroys it.
	/// </summary>
	private JsonData adventureJson_ = null;
	private string scenarioId_ = null; 

	/// <summary>
	/// Every failure path in `_Start` resets this to stage select before `NextScene` runs.
	/// </summary>
	private NextSceneType nextScene_ = NextSceneType.HuntingStageSelect;

	private FadeManager fadeManager_ = null;

	public override void _OnDestroy () {
		cmpAdv_ = null;
		if( adventureJson_ != null ) {
			adventureJson_.Destroy();
			adventureJson_ = null;
		}
		fadeManager_ = null;
	}

	public override void _Awake () {
		fadeManager_ = Singleton<FadeManager>.instance;
		// Both fade-out kinds report to the same handler, which does nothing.
		fadeManager_.SetDelegateSceneFadeOut( OnSceneFadeOutFinish );
		fadeManager_.SetDelegateSimpleFadeOut( OnSceneFadeOutFinish );
	}

	public override void _Start ()
	{
        if ( ahz.tutorial.State == TutorialState.End ) {
            IntentManager intentManager = Singleton<IntentManager>.instance;
            IntentManager.Intent intent = null;

            intent = intentManager.getIntent( CmpHuntingStoryScene.INTENT_REQUEST_KEY );
            if( intent != null ) {
                // A missing key gives 0, which is `HuntingStageSelect`, and any value outside 0 to
                // enum length minus 1 also falls back to stage select.
                int next = intent.getInt( CmpHuntingStoryScene.INTENT_NEXT_SCENE, 0 );
                if( next >= 0 && next < CommonUtility.GetEnumLength<NextSceneType>() ) {
                    nextScene_ = (NextSceneType)next;
                } else {
                    nextScene_ = NextSceneType.HuntingStageSelect;
                }

                StoryData storyData = (StoryData)intent.getObject( INTENT_DATA );
                string listStr = storyData.ConvertContentList();

                TraceLogUtility.Log( "listStr=" + listStr );

                // An empty list means there is nothing to play, so the scene goes straight to
                // stage select without building an adventure.
                if( !string.IsNullOrEmpty( listStr ) ) {
                    string text = "{" + string.Format( CONVERT_STORY_TEXT, listStr )+ "}";

                    JsonData json = new JsonData();

                    json.Parse( text );

                    adventureJson_ = json;

                    StartCoroutine( Loading() );
                } else {
                    TraceLogUtility.WarningLog("CmpHuntingStoryScene [Scenario] ParseError.");
                    nextScene_ = NextSceneType.HuntingStageSelect;
                    StartCoroutine( NextScene() );
                }
            } else {
                nextScene_ = NextSceneType.HuntingStageSelect;
                StartCoroutine( NextScene() );
            }
        } else {
            // On the tutorial path `adventureJson_` stays null, so `Loading` loads this scenario
            // id from the adventure database instead.
            scenarioId_ = TutorialManager.GetTutorialScenario( ahz.tutorial.State, ahz.tutorial.StateNumber );
            StartCoroutine( Loading() );
        }
	}

	public override void _Update () {
	}

	public void OnSceneFadeOutFinish() {

	}

	private IEnumerator Loading() {
		// Each `yield return 0` waits one frame: the adventure is built one frame after the
		// coroutine starts, and the fade begins one frame after that.
		yield return 0;

		if( adventureJson_ != null ) {
			cmpAdv_ = AdventureCall.CallAdventure( uiRootObject_, adventureJson_, this );
		} else {
			cmpAdv_ = AdventureCall.CallAdventure( uiRootObject_, "DataBase/Adventure", scenarioId_, this );
		}

		// Without this assignment the end of the adventure would never reach `OnAdventureFinish`,
		// and the scene would not move on.
		cmpAdv_.endDelegate_ = OnAdventureFinish;

		yield return 0;

		
		if( fadeManager_.type_ == FadeManager.Type.Scene ) {
			fadeManager_.SceneFadeOutStart();
		} else {
			fadeManager_.FadeStart( FadeManager.Type.FadeOut );
		}
	}
	
	/// <summary>
	/// Post-tutorial play goes to the scene chosen in `_Start`, while tutorial play is handed to
	/// `TutorialAllocationScene`.
	/// </summary>
	public void OnAdventureFinish() {
        if ( ahz.tutorial.State == TutorialState.End ) {
            StartCoroutine(NextScene());
        } else {
            TutorialAllocationScene();
        }
	}

    private IEnumerator NextScene() {
		yield return 0;

        IntentManager intentManager = Singleton<IntentManager>.instance;

		// The intent is removed before the scene changes, so a later `_Start` in this scene does
		// not find the same story request.
		intentManager.removeIntent( CmpHuntingStoryScene.INTENT_REQUEST_KEY );

		yield return 0;

		switch( nextScene_ ) {
			case NextSceneType.HuntingStageSelect : GotoHuntingStageSelect(); break;
			case NextSceneType.Hunting : GotoHunting(); break;
		}
	}

	private void GotoHunting() {
		// Both transitions set the optional scene fade-out flag before loading, but only the hunt
		// stops the BGM first, with zero fade time.
		StopBGM( 0.0f );
		Singleton<FadeManager>.instance.sceneFadeOutOptional_ = true;
		Singleton<FadeManager>.instance.LoadLevel( "HuntingScene" );
	}

	private void GotoHuntingStageSelect() {
		Singleton<FadeManager>.instance.sceneFadeOutOptional_ = true;
		Singleton<FadeManager>.instance.LoadLevel( "HuntingStageSelectScene" );
	}

    private void TutorialAllocationScene() {
        // States 2, 9 and 13 start a tutorial hunt, and every other state advances the tutorial
        // and moves to its next scene.
        switch ( ahz.tutorial.State ) {
        case TutorialState.State_2:
        case TutorialState.State_9:
        case TutorialState.State_13:
            TutorialHuntingStart();
            break;
        default:
            //チュートリアル進行
            Singleton<UserDataManager>.instance.tutorial.NextTutorialState();
            TutorialNextScene();
            break;
        }
    }

    private void TutorialHuntingStart() {
        // The defaults match `State_2`. The switch sets area 101, 102 or 103 by state, and
        // `State_13` passes -1 for both deck numbers.
        int areaId = 101;           //狩猟エリアID
        int partyDeck = 0;          //パーティのデッキ番号
        int abilityDeck = 0;        //アビリティのデッキ番号

        switch ( ahz.tutorial.State ) {
        case TutorialState.State_2:
            areaId = 101;
            partyDeck = 0;
            abilityDeck = 0;
            break;
        case TutorialState.State_9:
            areaId = 102;
            partyDeck = 0;
            abilityDeck = 0;
            break;
        case TutorialState.State_13:
            areaId = 103;
            partyDeck = -1;
            abilityDeck = -1;
            break;
        }

        StartCoroutine( _TutorialHuntingStart( areaId, partyDeck, abilityDeck ) );
    }

	private IEnumerator _TutorialHuntingStart( int _areaId, int _partyDeck, int _abilityDeck ) {
		ShowLoadingDialog();

		yield return 0;

		// On success the response goes to `StartHuntingResult`. On failure the loading dialog
		// closes, and the error dialog's positive button reruns this coroutine with the same
		// arguments, which shows the loading dialog again.
		Singleton<API.Connector>.instance.StartHunting (delegate(API.Response _res) {
			if (_res.isSuccess()) {
				StartCoroutine( StartHuntingResult( _res ) );
			} else {
				DismissLoadingDialgog( null );
                Singleton<API.Connector>.instance.LaunchError( _res, GameObject.Find( "UI Root" ), (type) => {
                    if( type == Dialog.DialogButtonType.Positive ) {
                        StartCoroutine( _TutorialHuntingStart( _areaId, _partyDeck, _abilityDeck ) );
                    }
                }, true);
			}
		}, 100, _areaId, 0, _partyDeck, _abilityDeck);
	}

    private IEnumerator StartHuntingResult( API.Response _res ) {
        yield return 0;

        // `StartConnectResult` is awaited here, but its callback only starts
        // `RequestHuntingScene`, which runs on its own and is not awaited.
        yield return StartCoroutine ( CmpHuntingScene.StartConnectResult( _res, (_result, _story, _needData) => {
            StartCoroutine ( RequestHuntingScene( _needData ) );
        }));

        DismissLoadingDialgog( null );

        // Once the status update reports back, `TutorialNextScene` runs whatever the returned
        // state is.
        TutorialStatusUpdate ( (_updateState) => TutorialNextScene(), true );
    }

    private IEnumerator RequestHuntingScene( HuntingNeedData _needData ) {
        yield return 0;

        // The hunt data is passed under the stage-select scene's tag inside the scene-request
        // intent.
        IntentManager.Intent intent = new IntentManager.Intent ();
        intent.putObject ( CmpHuntingStageSelectScene.INTENT_TAG_NEED_DATA, _needData );

        Singleton<IntentManager>.instance.putIntent ( IntentManager.INTENT_REQUEST_SCENE, intent );
    }
}
