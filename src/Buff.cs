/*
 * Holds one buff's condition, interval, effects and icon; Destroy drops the object references.
 */
using UnityEngine;

public class Buff
{
	public ParamCondition type_;
	public float interval_;
	public CmpDurationBuff effect_;
	public AddEffectData addEffect_;
    public Sprite iconSprite_;

    public void Destroy()
    {
        effect_ = null;
        addEffect_ = null;
        iconSprite_ = null;
    }
}
