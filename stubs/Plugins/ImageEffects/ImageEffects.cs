// Stand-in for Unity's Standard Assets image effects: ImageEffectBase, Bloom, DepthOfFieldScatter and
// ColorCorrectionCurves. Plain components; nothing is rendered.
using UnityEngine;

public class ImageEffectBase : MonoBehaviour
{
    public Shader shader;

    Material m_Material;

    protected Material material
    {
        get
        {
            if (m_Material == null)
            {
                m_Material = new Material(shader);
                m_Material.hideFlags = HideFlags.HideAndDontSave;
            }
            return m_Material;
        }
    }
}

public class Bloom : MonoBehaviour
{
}

public class DepthOfFieldScatter : MonoBehaviour
{
}

public class ColorCorrectionCurves : MonoBehaviour
{
}
