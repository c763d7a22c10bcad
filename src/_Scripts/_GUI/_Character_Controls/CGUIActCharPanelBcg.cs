using UnityEngine;

/// <summary>
/// CGUIActCharPanel: size and place of the panel's background.
/// </summary>
public partial class CGUIActCharPanel {
  // Background (its pivot at the bottom left) behind the row of butt_count buttons centred on the
  // panel (see GetButtonPos), with a margin all round. Returns the background's scale, pos its position.
  private static Vector2 GetBcgSizePos(int butt_count, out Vector2 pos) {
    const float cButHalfSize = 25.0f;
    const float cMargin = 22.0f;

    float halfWidth = GetButtonPos(butt_count - 1, butt_count).x + cButHalfSize + cMargin;
    float halfHeight = cButHalfSize + cMargin;

    pos = new Vector2(-halfWidth, -halfHeight);
    return new Vector2(2.0f * halfWidth, 2.0f * halfHeight);
  }
}
