/*
 * Builds two lookup tables that map each ability category to a sprite name: one for the attribute
 * frame and one for the icon background. The static instance is created during type
 * initialization, and its private constructor calls Init, so both static dictionaries are filled
 * before any code can read them.
 */
using System.Collections.Generic;

public class AbilityColor {
	private AbilityColor() {
        Init();
    }

    /// <summary>
    /// Creating this instance runs Init, which is what fills the static dictionaries below.
    /// </summary>
    private static AbilityColor instance_ = new AbilityColor();

    public static AbilityColor GetInstance() {
        return instance_;
    }

    /// <summary>
    /// Category to attribute-frame sprite name; CmpAbilityData reads it directly, without going
    /// through GetInstance.
    /// </summary>
    public static  Dictionary<AbilityParam.ABILITY_CATEGORY, string> abilityHuntingSpriteName_;
    public static Dictionary<AbilityParam.ABILITY_CATEGORY, string> abilitySpriteName_;

    /// <summary>
    /// Each call replaces both dictionaries with new ones. A category that is not listed here makes
    /// an indexer lookup throw KeyNotFoundException.
    /// </summary>
    public void Init()
    {
        abilityHuntingSpriteName_ = new Dictionary<AbilityParam.ABILITY_CATEGORY, string>();
        abilityHuntingSpriteName_[AbilityParam.ABILITY_CATEGORY.PASSIVE] = "av_frame_006";
        abilityHuntingSpriteName_[AbilityParam.ABILITY_CATEGORY.ATTACK] = "av_frame_001";
        abilityHuntingSpriteName_[AbilityParam.ABILITY_CATEGORY.SUPPORT] = "av_frame_003";
        abilityHuntingSpriteName_[AbilityParam.ABILITY_CATEGORY.OBSTRUCT] = "av_frame_005";
        abilityHuntingSpriteName_[AbilityParam.ABILITY_CATEGORY.HEAL] = "av_frame_002";
        abilityHuntingSpriteName_[AbilityParam.ABILITY_CATEGORY.SPECIAL] = "av_frame_004";

        abilitySpriteName_ = new Dictionary<AbilityParam.ABILITY_CATEGORY, string>();
        abilitySpriteName_[AbilityParam.ABILITY_CATEGORY.PASSIVE] = "hunt_flame6";
        abilitySpriteName_[AbilityParam.ABILITY_CATEGORY.ATTACK] = "hunt_flame1";
        abilitySpriteName_[AbilityParam.ABILITY_CATEGORY.SUPPORT] = "hunt_flame5";
        abilitySpriteName_[AbilityParam.ABILITY_CATEGORY.OBSTRUCT] = "hunt_flame4";
        abilitySpriteName_[AbilityParam.ABILITY_CATEGORY.HEAL] = "hunt_flame2";
        abilitySpriteName_[AbilityParam.ABILITY_CATEGORY.SPECIAL] = "hunt_flame3";
    }
}
