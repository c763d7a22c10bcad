using UnityEngine;

public partial class CCharWalkRange : MonoBehaviour
{
    /// <summary>
    /// Finds the sample already stored at the grid position, on the level (z) whose height matches the reference position.
    /// </summary>
    static bool GetNodeAt(int xPos, int yPos, Vector3 refPos, out TSearchNode node)
    {
        for (int z = 0; z < c_MaxLevelsCount; z++)
        {
            TSample sample = s_SampleGrid[xPos][yPos][z];
            if (sample.State != ESampleState.UNKNOWN && Mathf.Abs(sample.Position.y - refPos.y) < c_LevelHighThreshold)
            {
                node = new TSearchNode(new TSamplePosition(xPos, yPos, z), sample);
                return true;
            }
        }

        node = new TSearchNode();
        return false;
    }
}
