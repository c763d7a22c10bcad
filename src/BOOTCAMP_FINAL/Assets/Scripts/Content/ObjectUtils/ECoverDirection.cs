/// <summary>
/// Which way a character in cover faces or peeks (CCoverEnvelope.GetRotationByCoverEnvelope): over the obstacle or
/// around its left or right side; CD_STANDARD before any cover was taken.
/// </summary>
public enum ECoverDirection
{
    CD_STANDARD,
    EMODFront,
    EMODLeft,
    EMODRight
}
