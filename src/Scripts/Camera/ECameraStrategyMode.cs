/// <summary>
/// Mode of the strategy camera: out in the open, or inside a building (closer, under the roofs).
/// </summary>
public enum ECameraStrategyMode
{
    OUTDOOR,
    INDOOR
}
