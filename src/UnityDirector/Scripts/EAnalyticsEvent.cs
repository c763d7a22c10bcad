/// <summary>
/// An analytics event; its name (ToString()) is the event name sent to the services.
/// </summary>
public enum EAnalyticsEvent
{
    LEVEL_STARTED,
    LEVEL_CONTINUED,
    LEVEL_FAILED,
    LEVEL_FAILED_TIME,
    LEVEL_FINISHED,
    LEVEL_FINISHED_TIME,
    OBJECTIVE_COMPLETED,
    OBJECTIVE_FAILED,
    ARMORY_ENTERED,
    TEAM_ENTERED,
    CREDITS_ENTERED,
    ITEM_BOUGHT,
    UPGRADE_BOUGHT,
    CREDITS_SPENT,
    SKILL_RAISED,
    SKILLS_RESET,
    ACHIEVEMENT_AWARDED,
    INTERNAL_ERROR,
    GAMEPAD_CONNECTED
}
