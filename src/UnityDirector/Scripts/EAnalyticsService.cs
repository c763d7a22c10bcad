/// <summary>
/// An analytics service CAnalytics can start a session with.
/// </summary>
public enum EAnalyticsService
{
    GOOGLE,
    DELTADNA
}
