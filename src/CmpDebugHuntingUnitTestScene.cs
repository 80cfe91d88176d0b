/*
 * Sets up a test hunting map. The first Update after Start runs Init, which loads the dungeon
 * floors, parses a map JSON from Resources, sizes the square grid, zooms the camera and places
 * wave 0's party area. state_ is public and is moved on by CmpDebugUnitAction: Idle to Wait, then
 * Start to Play. This class itself only handles Init.
 */
using UnityEngine;
using Battle;
using EndlessDungeon;

public class CmpDebugHuntingUnitTestScene : MonoBehaviour {
    public CmpCameraZoom cmpCameraZoomControl_;
    public CmpSquares cmpSquares_;
    public int squareWidth_;
    public int squareHeight_;
    public int waveCount_;

    public enum State{
        Init,
        Idle,
        Wait,
        Start,
        Play,
        End,
    }

    public State state_;
    // ====================================== variable
    private ParserHuntingStage parser_;
    private int currentWaveNo_;

    private SquaresPosition partyPosition_;
    private int currentPartyX_,currentPartyY_;

    // ====================================== monobehaviour
    private void Awake(){
        // Stops the scene at load when no CmpSquares is assigned, since Init and SetWaveData rely
        // on it.
        if( !cmpSquares_ ){
            throw new UnityException("CmpDebugHuntingUnitTestScene#Awake \"CmpSquares\" the Not Found.");
        }

    }

    private void Start(){
        state_ = State.Init;
    }

    private void Update(){
        switch( state_ ){
        case State.Init:
            // Moving to Idle right after Init means Init runs only once. Idle is also the state
            // CmpDebugUnitAction waits for before it sets up units.
            Init();
            state_ = State.Idle;
            break;
        case State.Idle:
            break;
        case State.Wait:
            break;
        case State.Start:
            break;
        case State.Play:
            break;
        case State.End:
            break;
        }
    }

    // ====================================== event

    // ====================================== local
    public void Init(){
        EndlessDungeonFloor.Load();
        // The random floor data is only logged here.
        var dungeon_floor_data = EndlessDungeonFloor.GetRandomFloorData();
        TraceLogUtility.Log("floorData camera = (" + dungeon_floor_data.cameraPos_.x_ + "," + dungeon_floor_data.cameraPos_.y_ + ") index=" + dungeon_floor_data.id_);

        var res = Resources.Load("DataBase/HuntingMapInfo_1", typeof(TextAsset)) as TextAsset;
        string json_text = res.text;
        JsonData json = new JsonData();
        json.Parse(json_text);
        parser_ = new ParserHuntingStage( json, false );

        // The grid size comes from the map JSON and is set before cmpSquares_.Init, so the mesh is
        // built at that size.
        squareWidth_ = parser_.mainInfo_.squares_.width_;
        squareHeight_ = parser_.mainInfo_.squares_.height_;

        waveCount_ = parser_.waveInfo_.wave_.Length;

        if( cmpSquares_ != null ){
            cmpSquares_.cmpSquaresMesh_.size_.x = squareWidth_;
            cmpSquares_.cmpSquaresMesh_.size_.y = squareHeight_;

            cmpSquares_.Init();
        }

        if( cmpCameraZoomControl_ ){
            // ここでsquare内での中央位置を算出
            SquaresPosition square_pos = new SquaresPosition();
            // Square (8,5) is the fixed point the camera zooms toward.
            square_pos.x=8;
            square_pos.y=5;
            var camera_pos = CreateCameraPosition(cmpSquares_.getSquarePosition(square_pos));
            cmpCameraZoomControl_.StartZoomAnimation(CameraZoomType.Near,camera_pos,false);
        }

        partyPosition_ = new SquaresPosition();

        currentWaveNo_=0;
        SetWaveData( currentWaveNo_ );
    }

    /// <summary>
    /// _no must be a valid index into wave_, from 0 up to waveCount_-1. Init passes 0.
    /// </summary>
    public void SetWaveData( int _no){
        if( cmpSquares_ != null ){
            currentPartyX_ = parser_.waveInfo_.wave_[ _no ].partyArea_.x_;
            currentPartyY_ = parser_.waveInfo_.wave_[ _no ].partyArea_.y_;

            partyPosition_.x = currentPartyX_;
            partyPosition_.y = currentPartyY_;

            int squareTypeNo = parser_.waveInfo_.wave_[ _no ].partyAreaTypeNo_;

            cmpSquares_.SetPartyArea( partyPosition_, squareTypeNo );
        }
    }

    /// <summary>
    /// Shifts the square's position by (1, 0.34). For example, (2,3,0) becomes (3,3.34,0).
    /// </summary>
    private Vector3 CreateCameraPosition( Vector3 _pos ){
        Vector3 res = CommonUtility.Vector3Copy( _pos );
        res.x += 1;
        res.y += 0.34f;
        return res;
    }
}
