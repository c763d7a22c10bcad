/// <summary>
/// The kind of a cover envelope (CCoverEnvelope.GetEnvelopeType): behind the middle of an obstacle or at its left
/// or right corner, standing or ducked.
/// </summary>
public enum ECoverEnvelopeType
{
    CET_MIDDLE_STAND,
    CET_MIDDLE_DUCK,
    CET_LEFTCORNER_STAND,
    CET_RIGHTCORNER_STAND,
    CET_LEFTCORNER_DUCK,
    CET_RIGHTCORNER_DUCK
}
