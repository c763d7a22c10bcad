using UnityEngine;

/// <summary>
/// CGUIEnemyPanel: size and place of the panel's background.
/// </summary>
public partial class CGUIEnemyPanel
{
    // Background (its pivot at the bottom left) behind a row of butt_count buttons (see GetButtonPos)
    // and the info labels right of the last one; the same height and bottom as without buttons.
    // Returns the background's scale, pos its position.
    private static Vector2 GetBcgSizePos( int butt_count, out Vector2 pos )
    {
        const float cButHalfSize = 25.0f;
        const float cMargin = 20.0f;
        const float cLabelsWidth = 225.0f;  // the labels start 35 right of the last button
        
        float firstButX = GetButtonPos( 0, butt_count ).x;
        float lastButX = GetButtonPos( butt_count - 1, butt_count ).x;
        
        pos = new Vector2( firstButX - cButHalfSize - cMargin, -43.0f );
        
        return new Vector2( lastButX + 35.0f + cLabelsWidth - pos.x, 75.0f );
    }
}
