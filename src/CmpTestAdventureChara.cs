/*
 * A test harness that, on a button press, loads an adventure character asset and shows its body
 * and the face chosen by faceIndex_. It then places the body vertically against a 1280x720 frame
 * and puts the face at an offset from the body's top-left corner. That offset comes from the
 * scenario face master.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CmpTestAdventureChara : MonoBehaviour
{
    public UI2DSprite chara_;
    public UI2DSprite face_;

    public string charaName_;
    public int faceIndex_;


    #region 関数
    private void OnDestroy()
    {
        chara_ = null;
        face_ = null;
    }
    void Start () 
    {
	
	}
	
	void Update () 
    {
	
	}

    /// <summary>
    /// Does nothing when no character name is set.
    /// </summary>
    public void OnLoadButtonClick()
    {
        if(!string.IsNullOrEmpty(charaName_))
        {
            StartCoroutine(StartAdventureCharaLoad(charaName_));
        }
    }

    /// <summary>
    /// The load callback only stores assets reporting success, and ret is set either way, so a
    /// failed load ends the coroutine after the wait.
    /// </summary>
    IEnumerator StartAdventureCharaLoad(string _charaName)
    {
        yield return 0;

        bool ret = false;


        AdventureCaraAsset adventureAsset = null;

        AdventureCaraAsset.Load(_charaName, _asset =>
        {
            if (_asset.isSuccess() == true)
            {
                adventureAsset = _asset;
            }
            ret = true;

        });

        while (!ret)
        {
            yield return 0;
        }

        if (adventureAsset != null)
        {
            yield return StartCoroutine(adventureAsset.ReadAll( _charaData =>
                {
                    if(_charaData != null)
                    {
                        TraceLogUtility.Log("Adventure CharaData OK!");
                    }
                    else
                    {
                        TraceLogUtility.Log("Adventure CharaData NULL!");
                    }
            }));

            AdventureCharaSprite charaSprite = adventureAsset.GetCaraData();

            if(charaSprite != null)
            {
                if (chara_)
                {
                    
                    Sprite sprite = charaSprite.caraSprite_;
                    chara_.sprite2D = sprite;
                    chara_.MakePixelPerfect();
                }

                if (face_)
                {
                    Sprite sprite = charaSprite.GetFace(faceIndex_);
                    face_.sprite2D = sprite;
                    face_.MakePixelPerfect();
                }

                // Sizes are read only after this one-frame wait, and the layout step is abandoned
                // if the body sprite widget is absent.
                yield return 0;

                if (!chara_)
                {
                    yield break;
                }

                Vector2 cameraSize = new Vector2(1280.0f, 720.0f);
                Vector2 charPos = chara_.transform.localPosition;

                // Either branch yields a non-negative y. A height of 1000 gives 500 - 360 = 140,
                // and a height of 600 gives 360 - 300 = 60.
                if(chara_.localSize.y > cameraSize.y)
                {
                    charPos.y = (chara_.localSize.y / 2.0f) - (cameraSize.y / 2.0f);
                }
                else
                {
                    charPos.y = (cameraSize.y / 2.0f) - (chara_.localSize.y / 2.0f);
                }

                chara_.transform.localPosition = charPos;

                Dictionary<string, MasterScenarioFace> masterFace = MasterScenarioFace.Load();
                Vector2 sarchDef = new Vector2(0.0f,0.0f);

                // Characters missing from the master get a zero offset, so the face sits exactly
                // at the body's top-left corner.
                if(masterFace.ContainsKey(_charaName) == true)
                {
                    Vector2 masterPos = new Vector2((float)masterFace[_charaName].faceX_, (float)masterFace[_charaName].faceY_);
                    sarchDef = masterPos;
                }

                // Width and height are integers here, so the halving truncates. A body 400 wide
                // and 600 tall with master offsets (50, 80) puts the face at (-150, 220), with y
                // decreasing as the master y grows.
                Vector2 facePos = new Vector2(-chara_.width / 2, chara_.height / 2);
                facePos.x += sarchDef.x;
                facePos.y -= sarchDef.y;
                
                if (face_)
                {
                    face_.transform.localPosition = facePos;
                }
            }
        }
    }
    #endregion 関数
}
