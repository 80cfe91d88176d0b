/*
 * Plays a named effect: Start kicks off a coroutine that loads the effect prefab asynchronously,
 * and OnStartEffect later spawns it under this object and tints it through its Animator. Load must
 * finish before OnStartEffect does anything, because until then prefab_ stays null and calls are
 * silently ignored.
 */
using UnityEngine;
using System.Collections;
using System;


public class CmpEffectTest : MonoBehaviour
{
    public string name_;
    public EffectColor colorType_;
    
    private GameObject prefab_;
    private Animator animator_;

    #region 関数
    private void OnDestroy()
    {
        prefab_     = null;
        animator_       = null;
    }
    void Start () 
    {
        StartCoroutine(Load());
    }

    /// <summary>
    /// Waits one frame, requests the asset, then polls each frame until the callback sets ret; the
    /// asset may arrive null, in which case prefab_ stays unset.
    /// </summary>
    private IEnumerator Load()
    {
        yield return 0;

        bool ret = false;
        EffectAsset getEffectAsset = null;
            
        EffectAsset.Load(name_, _data =>
        {
            ret = true;
            getEffectAsset = _data;
        });

        while(!ret)
        {
            yield return 0;
        }

        if (getEffectAsset != null)
        {
            prefab_ = getEffectAsset.GetEffect();
        }



    }

  

    // Update is called once per frame
    void Update()
    {
    
    }

    /// <summary>
    /// Each call spawns a new instance as a child with unit scale at the local origin and attaches
    /// CmpAnimatorAutoDestroy to it; animator_ is overwritten with the newest instance's Animator.
    /// </summary>
    public void OnStartEffect()
    {
        if (prefab_ != null)
        {
            GameObject new_obj = GameObject.Instantiate(prefab_) as GameObject;
            new_obj.transform.parent = gameObject.transform;
            new_obj.transform.localScale = Vector3.one;
            new_obj.transform.localPosition = Vector2.zero;

            CmpAnimatorAutoDestroy destroy = new_obj.AddComponent<CmpAnimatorAutoDestroy>();

            animator_ = new_obj.GetComponent<Animator>();
            SetEffectColor(colorType_);
        }
    }

    /// <summary>
    /// Only writes the integer "Color" parameter if the controller declares it, so controllers
    /// without it are left untouched; for example Blue sets Color to 2.
    /// </summary>
    private void SetEffectColor(EffectColor _color)
    {
        const string ConstantAnimParamName = "Color";

        if (animator_ != null)
        {
            AnimatorControllerParameter[] paramArray = animator_.parameters;
            if (paramArray.Length == 0)
            {
                TraceLogUtility.Log("Param = " + paramArray.Length);
                return;
            }

            bool isSetFlag = false;
            for (int i = 0; i < paramArray.Length; i++ )
            {
                TraceLogUtility.Log("Param = " + paramArray[i].name);

                if (ConstantAnimParamName.Equals(paramArray[i].name) == true)
                {
                    isSetFlag = true;
                    break;
                }
            }           
            
            if(isSetFlag == true)
            {
                animator_.SetInteger(ConstantAnimParamName, (int)_color);
            }
        }
    }

    /// <summary>
    /// The integer value of each member, starting at Normal = 0, is what the animator receives.
    /// </summary>
    public enum EffectColor
    {
        Normal,
        Red,
        Blue,
        Green,
        Purple,
        Orange,
        Yellow,
        Black,
    }
    #endregion 関数
}
