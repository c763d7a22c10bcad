/// <summary>
/// The animations of a character, named by what they show; CCharAnimDefs gives the clip of each.
/// </summary>
public enum ECharAnimations
{
    // idle
    IDLE_STAND,
    IDLE_STAND_OP,
    IDLE_STAND_AWARE,
    IDLE_CROUCH,
    IDLE_AT_LEFT_CORNER,
    IDLE_AT_RIGHT_CORNER,
    IDLE_STAND_EXT1,
    IDLE_STAND_EXT2,
    IDLE_STAND_EXT3,
    IDLE_STAND_EXT1_OP,
    IDLE_STAND_EXT2_OP,
    IDLE_STAND_EXT3_OP,
    IDLE_STAND_AWARE_EXT1,
    IDLE_STAND_AWARE_EXT2,
    IDLE_STAND_AWARE_EXT3,
    IDLE_CROUCH_EXT1,
    IDLE_CROUCH_EXT2,
    IDLE_CROUCH_EXT3,
    IDLE_AT_LEFT_CORNER_EXT1,
    IDLE_AT_LEFT_CORNER_EXT2,
    IDLE_AT_LEFT_CORNER_EXT3,
    IDLE_AT_RIGHT_CORNER_EXT1,
    IDLE_AT_RIGHT_CORNER_EXT2,
    IDLE_AT_RIGHT_CORNER_EXT3,

    // peeking from cover
    PEEK_OVER_OBSTACLE_LEFT,
    PEEK_OVER_OBSTACLE_RIGHT,
    PEEK_AROUND_CORNER_LEFT,
    PEEK_AROUND_CORNER_RIGHT,

    // movement
    WALK,
    RUN,
    RUN_SLOW,
    RUN_FAST,
    RUN_IMPAIRED,

    // shooting (aimed with the additive clips NAME_L, _R, _U and _D)
    SHOOT_STAND,
    SHOOT_CROUCH,
    SHOOT_OVER_OBSTACLE_LEFT,
    SHOOT_OVER_OBSTACLE_RIGHT,
    SHOOT_AROUND_CORNER_LEFT,
    SHOOT_AROUND_CORNER_RIGHT,
    SHOOT_AROUND_CORNER_LEFT_DUCK,
    SHOOT_AROUND_CORNER_RIGHT_DUCK,

    // grenades
    GRENADE_THROW_STAND,
    GRENADE_THROW_CROUCH_SHORT,
    GRENADE_THROW_CROUCH_LONG,
    GRENADE_THROW_OVER_OBSTACLE_LEFT,
    GRENADE_THROW_OVER_OBSTACLE_RIGHT,
    GRENADE_THROW_AROUND_CORNER_LEFT_SHORT,
    GRENADE_THROW_AROUND_CORNER_LEFT_LONG,
    GRENADE_THROW_AROUND_CORNER_RIGHT_SHORT,
    GRENADE_THROW_AROUND_CORNER_RIGHT_LONG,
    GRENADE_COVER_STAND,
    GRENADE_COVER_CROUCH,

    // reloading
    RELOAD_PISTOL_STAND,
    RELOAD_PISTOL_CROUCH,
    RELOAD_ARIFLE_STAND,
    RELOAD_ARIFLE_CROUCH,
    RELOAD_ARIFLE_STAND_CORNER_LEFT,
    RELOAD_ARIFLE_STAND_CORNER_RIGHT,
    RELOAD_LMG_STAND,
    RELOAD_LMG_CROUCH,
    RELOAD_LMG_STAND_CORNER_LEFT,
    RELOAD_LMG_STAND_CORNER_RIGHT,
    RELOAD_SHOTGUN_STAND,
    RELOAD_SHOTGUN_CROUCH,
    RELOAD_SHOTGUN_STAND_CORNER_LEFT,
    RELOAD_SHOTGUN_STAND_CORNER_RIGHT,
    RELOAD_SNIPER_STAND,
    RELOAD_SNIPER_CROUCH,
    RELOAD_SNIPER_STAND_CORNER_LEFT,
    RELOAD_SNIPER_STAND_CORNER_RIGHT,

    // other actions
    KNIFE_ATTACK_FRONT,
    LAY_MINE,
    LOOT,
    REACH_IN_FRONT,
    HEAL,
    HEAL_SELF,
    HEAL_CROUCH,
    MORPHIN,
    MORPHIN_CROUCH,

    // incapacitated
    INJURY_STAND_ENTER,
    INJURY_STAND_LOOP,
    INJURY_STAND_RETURN,
    INJURY_CROUCH_LEFT_ENTER,
    INJURY_CROUCH_LEFT_LOOP,
    INJURY_CROUCH_LEFT_RETURN,
    INJURY_CROUCH_RIGHT_ENTER,
    INJURY_CROUCH_RIGHT_LOOP,
    INJURY_CROUCH_RIGHT_RETURN
}

/// <summary>
/// The animation clip names of the characters. A clip is named "F_" and the animation's name in lower case
/// (RUN_FAST is "F_run_fast", as CCharAnimation adds its step events to), except the impaired run, whose clip
/// is the injured walk "F_walk_injured". All characters share one skeleton and clip set, so the character asked
/// for does not change the name.
/// </summary>
public static class CCharAnimDefs
{
    private const string c_ClipPrefix = "F_";

    public static string GetAnimName(ECharAnimations anim, CCharacter chr = null)
    {
        switch (anim)
        {
            case ECharAnimations.RUN_IMPAIRED:
                return "F_walk_injured";
        }

        return c_ClipPrefix + anim.ToString().ToLowerInvariant();
    }
}
