/*
 * Runs one battle field tile. It shows a frame sprite chosen by species and attribute, plus friend
 * and enemy group sprites. Each friendly attack makes every friend unit lunge, spawns goblin, hit
 * and damage-number effects at the enemy group, and adds the damage to the friend total and the
 * wave bar. The two WarFieldStatus totals decide how large and how tilted the groups are drawn,
 * through UpdateGroupSprite. RunAbility plays one shared transform effect, and a wild card ability
 * remembers the species that the next non-fever unit attack restores. SetFever and ResetFever swap
 * the species to WILDCARD and back while keeping the scores.
 */
using UnityEngine;

public class CmpWarBattleField : MonoBehaviour
{
    /// <summary>
    /// Length in seconds of one swing from one side to the other in ShakeAction; SHAKE_DISTANCE is
    /// the offset on each side and SHAKE_COUNT sets the total length.
    /// </summary>
    private readonly float SHAKE_TIME_SECOND = 0.08f;
    private readonly float SHAKE_DISTANCE = 0.2f;
    private readonly int SHAKE_COUNT = 3;
    public GameObject obj_attribute_;
    public GameObject obj_friend_;
    public GameObject obj_enemy_;
    public static readonly int FEVER_ATTACK_DAMAGE = 100;
    /// <summary>
    /// Static, so it is shared by every field: any field's fever hit raises it, and any field's
    /// SetFever or ResetFever clears it.
    /// </summary>
    private static int fever_hit_count_;
    /// <summary>
    /// Indexed by attack level in PlayEffect to pick the hit effect: levels 0 and 1 share "S" and
    /// level 2 uses "M". With only three entries, levels must be 0 to 2.
    /// </summary>
    private static readonly string[] label = new string[] { "S", "S", "M" };
    private CmpWarBattleFieldAttribute cmpWarBattleFieldAttribute_;
    /// <summary>
    /// While true, PlayEffect counts hits and AttackFriend(CmpWarUnit) skips the wild card species
    /// restore.
    /// </summary>
    private bool isFever;
    private bool isShake_;
    private bool isWildCard_;
    private UnitParam.ATTRIBUTE attribute_;
    private UnitParam.ATTRIBUTE preAttribute_;
    /// <summary>
    /// preSpecies_ and preAttribute_ hold the values from before fever for ResetFever;
    /// preWildSpecies_ holds the species that the wild card restore goes back to.
    /// </summary>
    private UnitParam.SPECIES preSpecies_;
    private UnitParam.SPECIES preWildSpecies_;
    private UnitParam.SPECIES species_;
    private CmpAnimatorPlayer cmpAnimatorPlayer_;
    /// <summary>
    /// Rest position that a shake swings around and returns to.
    /// </summary>
    private Vector3 defaultPosition_;
    private GameObject effectAbility_;
    private TimeKeeper effectAbility_timer_;
    private WarAttackData lastFriendAttack_;
    private GameObject objAbilityEffect_;
    /// <summary>
    /// World positions captured in Start; attack effects spawn at pos_enemy_, and ability effects
    /// are placed relative to pos_friend_.
    /// </summary>
    private Vector3 pos_enemy_;
    private Vector3 pos_friend_;
    private float shakeTimeCounter_;
    /// <summary>
    /// Null when no ability is recorded; GetAbility exposes it.
    /// </summary>
    private WarAbility.TYPE? currentAbility_;
    private WarFieldStatus fsFriend_;
    private WarFieldStatus fsEnemy_;
    private CmpWarWaveBar waveBar_;
    public enum SPRITE
    {
        ATTRIBUTE,
        ENEMY,
        FRIEND
    }

    public static int GetFeverHitCount()
    {
        return fever_hit_count_;
    }

    private void Awake()
    {
        // 変身エフェクト発生
        objAbilityEffect_ = Instantiate(Singleton<ResourceLoader>.instance.GetPrefab(RCATEGORY.War, WarResourceLoader.EffectAbilityChnage), gameObject.transform.localPosition, Quaternion.identity) as GameObject;
        // The end callback deactivates the effect object, so this one instance is reused for every
        // ability played later by RunAbility.
        cmpAnimatorPlayer_ = objAbilityEffect_.AddComponent<CmpAnimatorPlayer>();
        cmpAnimatorPlayer_.delegate_ = OnEndAnimatorPlayerDelegate;
        objAbilityEffect_.SetActive(false);

        cmpWarBattleFieldAttribute_ = obj_attribute_.GetComponent<CmpWarBattleFieldAttribute>();
        isFever = false;
        isShake_ = false;
    }

    private void Start()
    {
        effectAbility_timer_ = new TimeKeeper();
        pos_enemy_ = obj_enemy_.transform.position;
        pos_friend_ = obj_friend_.transform.position;

        // Starts at 20% size; Update grows it to full size.
        transform.localScale = new Vector3(0.2f, 0.2f, 1.0f);

        waveBar_ = GameObject.Find("wavebar").GetComponent<CmpWarWaveBar>();
    }

    private void Update()
    {
        var now = transform.localScale;
        if (now.x < 1f)
        {
            // Grows 3 units per second, so going from 0.2 to 1 takes about 0.27 s; the overshoot
            // is clamped to exactly 1.
            now.x += Time.deltaTime * 3f;
            now.y += Time.deltaTime * 3f;
            if (now.x > 1f)
            {
                now.x = 1f;
                now.y = 1f;
            }
            transform.localScale = now;
        }

        if (effectAbility_ != null &&
            effectAbility_timer_.CheckPassageSeconds(7))
        {
            Destroy(effectAbility_);
            effectAbility_ = null;
            currentAbility_ = null;
        }

        if (isShake_)
        {
            ShakeAction();
        }
    }

    /// <summary>
    /// Sends the attribute sprite straight to the frame object, and the friend and enemy sprites to
    /// every renderer under the named child.
    /// </summary>
    private void SetSprite(SPRITE _spriteId, Sprite _sprite)
    {
        switch (_spriteId)
        {
            case SPRITE.ATTRIBUTE:
                Singleton<LayerManager>.instance.ChangeSprite(obj_attribute_, _sprite
                    , RCATEGORY.War);
                break;

            case SPRITE.FRIEND:
                SetSpriteChild("friend", _sprite);
                break;

            case SPRITE.ENEMY:
                SetSpriteChild("enemy", _sprite);
                break;
        }
    }

    private void SetSpriteChild(string _target, Sprite _sprite)
    {
        Transform t = transform.Find(_target);
        float z = 0;
        // Each renderer gets the same sprite but is pushed one unit further along z than the one
        // before (offsets 0, -1, -2, ...), so stacked copies keep a fixed draw order.
        foreach (SpriteRenderer r in t.GetComponentsInChildren<SpriteRenderer>())
        {
            Singleton<LayerManager>.instance.ChangeSprite(r.gameObject, _sprite
                    , RCATEGORY.War);
            Vector3 pos = r.gameObject.transform.localPosition;
            pos.z += z--;
            r.gameObject.transform.localPosition = pos;
        }
    }

    private void SetScaleChild(string _target, float _scale)
    {
        Transform t = transform.Find(_target);
        Vector3 scale = new Vector3(_scale, _scale, 1.0f);
        t.localScale = scale;
    }

    private void SetRotateChild(string _target, float _rotate)
    {
        Transform t = transform.Find(_target);
        // Rotates each renderer on its own around z rather than the group transform, so each
        // sprite tilts in place.
        foreach (SpriteRenderer r in t.GetComponentsInChildren<SpriteRenderer>())
        {
            r.gameObject.transform.localRotation = Quaternion.Euler(0, 0, _rotate);
        }
    }

    /// <summary>
    /// Full setup of both keys and all sprites. For WILDCARD the enemy sprite is left unchanged.
    /// With _isFever false it starts fresh zero totals, so this overload must run before any attack
    /// or single-key SetField, because those read the totals through UpdateGroupSprite.
    /// </summary>
    public void SetField(UnitParam.SPECIES _species, UnitParam.ATTRIBUTE _attribute, bool _isFever = false)
    {
        species_ = _species;
        attribute_ = _attribute;

        SetSprite(SPRITE.ATTRIBUTE, WarResourceLoader.GetInstance().spr_waku_[species_][attribute_]);
        SetSprite(SPRITE.FRIEND, WarResourceLoader.GetInstance().spr_group_friend_[attribute_]);
        if (_species != UnitParam.SPECIES.WILDCARD)
        {
            SetSprite(SPRITE.ENEMY, WarResourceLoader.GetInstance().spr_group_enemy_[species_]);
        }
        if (!_isFever)
        {
            fsFriend_ = new WarFieldStatus();
            fsEnemy_ = new WarFieldStatus();
        }

        UpdateGroupSprite();
    }

    /// <summary>
    /// Changes only the species, keeping the attribute and the totals; the wild card restore uses
    /// this overload.
    /// </summary>
    public void SetField(UnitParam.SPECIES _species)
    {
        species_ = _species;

        SetSprite(SPRITE.ATTRIBUTE, WarResourceLoader.GetInstance().spr_waku_[species_][attribute_]);
        if (_species != UnitParam.SPECIES.WILDCARD)
        {
            SetSprite(SPRITE.ENEMY, WarResourceLoader.GetInstance().spr_group_enemy_[species_]);
        }

        UpdateGroupSprite();
    }

    /// <summary>
    /// Changes only the attribute; the frame and friend sprites both depend on it, so both are
    /// reloaded.
    /// </summary>
    public void SetField(UnitParam.ATTRIBUTE _attribute)
    {
        attribute_ = _attribute;

        SetSprite(SPRITE.ATTRIBUTE, WarResourceLoader.GetInstance().spr_waku_[species_][attribute_]);
        SetSprite(SPRITE.FRIEND, WarResourceLoader.GetInstance().spr_group_friend_[attribute_]);

        UpdateGroupSprite();
    }

    public void AttackFriend(CmpWarUnit _unit)
    {
        AttackFriend(new WarAttackData(_unit.GetUnitData(), this, waveBar_)); 

        // 野生カードの場合はユニットを変身させる
        if (isWildCard_ && !isFever)
        {
            SetField(preWildSpecies_);
            isWildCard_ = false;
        }
    }

    /// <summary>
    /// Records the attack for the no-argument PlayEffect, then starts every friend unit's lunge
    /// before the effects spawn.
    /// </summary>
    private void AttackFriend(WarAttackData _data)
    {
        lastFriendAttack_ = _data;

        foreach (CmpWarBattleFieldUnit a in obj_friend_.GetComponentsInChildren<CmpWarBattleFieldUnit>())
        {
            a.ActionAttack();
        }

        PlayEffect();
    }

    private void PlayEffect()
    {
        PlayEffect(lastFriendAttack_, pos_enemy_);
    }

    private void PlayEffect(WarAttackData _attack, Vector3 _pos)
    {
        // The level controls the goblin count (lv + 1, so level 2 spawns three), the hit effect
        // via label, and the value passed to the wave bar.
        int lv = (int)_attack.GetLevel();
        if (isFever)
        {
            // Counted on every fever-time hit, including AttackFever hits.
            fever_hit_count_++;
            TraceLogUtility.Log("# fever_hit_count_ = " + fever_hit_count_);
        }

        GameObject effect = WarResourceLoader.GetInstance().obj_flying_goblin_;
        for (int j = 0; j < (lv + 1); j++)
        {
            GameObject e = Instantiate(effect, _pos, Quaternion.identity) as GameObject;
            // Parenting the effects to the field makes them move with it, including during a
            // shake.
            e.transform.parent = transform;
            e.GetComponent<CmpWarEffectDamageEscUnit>().SetType(this);
        }

        // ヒットエフェクトを出す
        GameObject eff = WarResourceLoader.GetInstance().obj_damage_effect_[label[lv]];
        GameObject hit2 = Instantiate(eff, _pos, Quaternion.identity) as GameObject;
        hit2.transform.parent = transform;

        // ダメージ数値を出す
        int damage = _attack.GetDamage();

        GameObject eff2 = WarResourceLoader.GetInstance().obj_damage_numbers_;
        GameObject e2 = Instantiate(eff2, _pos, Quaternion.identity) as GameObject;
        e2.transform.parent = transform;
        Vector3 pos = e2.transform.localPosition;
        // Shifts the damage number 0.3 to the left of the hit point so it does not sit on top of
        // the hit effect.
        pos.x -= 0.3f;
        e2.transform.localPosition = pos;
        CmpWarDamage w2 = e2.GetComponent<CmpWarDamage>();
        w2.SetDamage(damage, _attack.GetDamageMultiply(), CmpWarDamage.TYPE.blue);
        // When the damage number reaches its bar stage, OnBarDamageStart starts the wave bar's
        // damage effect.
        w2.barDamageStartDelegate = new CmpWarDamage.OnBarDamageStart(OnBarDamageStart);

        // Only the friend total grows here; the new share is drawn at once by UpdateGroupSprite.
        fsFriend_.totalScore_ += damage;

        waveBar_.AddFriendScore(damage, lv, gameObject);

        UpdateGroupSprite();
    }
    
    public bool GetGreateVictory()
    {
        return waveBar_.GetResult() == CmpWarScene.VICTORY_TYPE.GREAT_VICTORY;
    }

    /// <summary>
    /// rate is the enemy share of all score, and 0.5 when no score exists yet. Scales run from 0.6
    /// to 1.6. For example, friend 300 and enemy 100 give rate 0.25: enemy scale 0.85, friend scale
    /// 1.35, and both groups tilt (0.25 - 0.5) * -20 = 5 degrees. With no score both are 1.1 and
    /// untilted.
    /// </summary>
    private void UpdateGroupSprite()
    {
        float total = fsFriend_.totalScore_ + fsEnemy_.totalScore_;
        float rate = 0.5f;
        if (total > 0)
        {
            if (fsEnemy_.totalScore_ == 0)
            {
                rate = 0.0f;
            }
            else
            {
                rate = (float)fsEnemy_.totalScore_ / total;
            }
        }

        float min = 0.6f;
        float max = 1.6f;

        SetScaleChild("enemy", (max - min) * rate + min);
        SetScaleChild("friend", (max - min) * (1 - rate) + min);

        float r = -20;
        float dr = (rate - 0.5f) * r;

        SetRotateChild("enemy", dr);
        SetRotateChild("friend", dr);
    }

    public void ShakePlay()
    {
        // When a shake is already running, snap back to rest first so the new rest position is not
        // taken from a displaced point.
        if (isShake_)
        {
            transform.localPosition = defaultPosition_;
        }
        defaultPosition_ = transform.localPosition;
        // Starting half a swing in puts the first frame at the centre: with rt = 0.5 the lerp
        // between -0.2 and +0.2 is 0.
        shakeTimeCounter_ = SHAKE_TIME_SECOND / 2;
        isShake_ = true;
    }

    private void ShakeAction()
    {
        shakeTimeCounter_ += Time.deltaTime;
        // dc counts whole swings. Even swings go from left to right and odd swings go from right
        // to left; rt is the fraction of the current swing.
        int dc = (int)(shakeTimeCounter_ / SHAKE_TIME_SECOND);
        float distance = SHAKE_DISTANCE;
        bool toLeft = dc == 0 || dc % 2 == 0;
        float rt = (shakeTimeCounter_ - dc * SHAKE_TIME_SECOND) / SHAKE_TIME_SECOND;
        float start = defaultPosition_.x + (toLeft ? -distance : distance);
        float end = defaultPosition_.x + (toLeft ? distance : -distance);
        Vector3 pos = defaultPosition_;
        pos.x = Mathf.Lerp(start, end, rt);
        transform.localPosition = pos;
        // Stops once the counter passes 0.44. From the 0.04 start that is 0.40 s, or five swings,
        // and the last swing (dc = 5) is halfway, which is the centre, when the position snaps to
        // rest.
        if (shakeTimeCounter_ + SHAKE_TIME_SECOND / 2 > SHAKE_TIME_SECOND * 2 * SHAKE_COUNT)
        {
            isShake_ = false;
            transform.localPosition = defaultPosition_;
        }
    }

    public UnitParam.SPECIES GetSpecies()
    {
        return species_;
    }

    public UnitParam.ATTRIBUTE GetAttribute()
    {
        return attribute_;
    }

    public WarFieldStatus GetFieldStatusFriend()
    {
        return fsFriend_;
    }

    public WarFieldStatus GetFieldStatusEnemy()
    {
        return fsEnemy_;
    }

    public int GetFriendAttackScore()
    {
        return GetFieldStatusFriend().atk_;
    }

    public int GetEnemyAttackScore()
    {
        return GetFieldStatusEnemy().atk_;
    }

    /// <summary>
    /// Replaces any recorded ability. Each handled type places the shared effect 0.6 left of the
    /// friend group and parents it to the field. The ability sound plays for every call, even for
    /// types the switch does not handle.
    /// </summary>
    public void RunAbility(WarAbility.TYPE _ability)
    {
        currentAbility_ = _ability;
        
        if (effectAbility_ != null)
        {
            Destroy(effectAbility_);
            effectAbility_ = null;
        }

        switch (_ability)
        {
            case WarAbility.TYPE.CHANGE_COLOR:
                var changeColorPos = pos_friend_;
                changeColorPos.x -= 0.6f;
                cmpAnimatorPlayer_.Play();
                objAbilityEffect_.transform.position = changeColorPos;
                objAbilityEffect_.transform.parent = gameObject.transform;
                break;
            case WarAbility.TYPE.CHANGE_SPECIES:
                var changeSpeciesPos = pos_friend_;
                changeSpeciesPos.x -= 0.6f;
                cmpAnimatorPlayer_.Play();
                objAbilityEffect_.transform.position = changeSpeciesPos;
                objAbilityEffect_.transform.parent = gameObject.transform;
                break;
            case WarAbility.TYPE.WILD_CORD:
                var wildCordPos = pos_friend_;
                wildCordPos.x -= 0.6f;
                isWildCard_ = true;
                // Keeps WILDCARD from ever being stored as the species that a later attack
                // restores.
                if (isWildCard_ && preWildSpecies_ != UnitParam.SPECIES.WILDCARD && species_ != UnitParam.SPECIES.WILDCARD)
                {
                    preWildSpecies_ = species_;
                }
                cmpAnimatorPlayer_.Play();
                objAbilityEffect_.transform.position = wildCordPos;
                objAbilityEffect_.transform.parent = gameObject.transform;
                break;
        }

        Singleton<WarSound>.instance.Play(SoundResource.SE_WAR_TYPE.ABILITY);
    }

    public WarAbility.TYPE? GetAbility()
    {
        return currentAbility_;
    }

    /// <summary>
    /// Saves the pre-fever species and attribute, starts the frame flashing, and switches to
    /// WILDCARD with _isFever true so the current totals are kept.
    /// </summary>
    public void SetFever()
    {
        isFever = true;

        fever_hit_count_ = 0;

        preSpecies_ = species_;
        preAttribute_ = attribute_;
        cmpWarBattleFieldAttribute_.SetFeverMode(true);
        SetField(UnitParam.SPECIES.WILDCARD, preAttribute_, true);
    }

    public void ResetFever()
    {
        isFever = false;
        fever_hit_count_ = 0;

        cmpWarBattleFieldAttribute_.SetFeverMode(false);
        // Passing true keeps the totals gathered during fever.
        SetField(preSpecies_, preAttribute_, true);
    }

    public bool GetFever()
    {
        return isFever;
    }

    /// <summary>
    /// A fixed 100-damage level S attack with no unit, so the wild card restore in the public
    /// AttackFriend does not run.
    /// </summary>
    public void AttackFever()
    {
        AttackFriend(new WarAttackData(FEVER_ATTACK_DAMAGE, WarAttackData.LEVEL.S));
    }

    public void OnEndAnimatorPlayerDelegate(GameObject obj)
    {
        obj.SetActive(false);
    }

    private void OnBarDamageStart()
    {
        waveBar_.StartDamageEffect();
    }

    /// <summary>
    /// Per-side values for one field; totalScore_ drives the group sizes, and atk_ is read through
    /// GetFriendAttackScore and GetEnemyAttackScore.
    /// </summary>
    public class WarFieldStatus
    {
        public int atk_;
        public int def_;
        public int totalScore_;

        public WarFieldStatus()
        {
            atk_ = 0;
            def_ = 0;
            totalScore_ = 0;
        }

        public void SetStatus(int _atk, int _def)
        {
            atk_ = _atk;
            def_ = _def;
        }
    }
}
