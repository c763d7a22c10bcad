/// <summary>
/// Predefined positions of a character's game camera, in the order CCameraGame cycles through them.
/// </summary>
public enum ECamPredefPosition
{
    CPP_MAX_DIST,
    CPP_BEHIND_CHAR,
    CPP_THROUGH_EYES
}
