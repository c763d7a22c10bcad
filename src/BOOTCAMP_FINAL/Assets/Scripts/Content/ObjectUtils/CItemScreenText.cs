/*
 * Shows a floating text label for this object on the GUI. Start spawns a label prefab under the
 * float-names camera anchor and registers with CCameraManager, whose on-demand updates move the
 * label to the object's screen point on the strategy camera. Enabling or disabling the component
 * shows or hides the label. Remove unregisters, then destroys the label and this object.
 */
using UnityEngine;

public class CItemScreenText : MonoBehaviour, IOnDemandUpdate
{
    // public data
    public Color m_LabelColor;

    // private data
    private Transform       m_Transform;
    private UILabel         m_Label;
    private GameObject      m_LabelGO;
    private Transform       m_LabelGOTransform;
    private float           m_LabelScaleAdjust = 0.08f;

    //===================================================================================
    //                                      P U B L I C
    //===================================================================================

    private void Awake()
    {
        m_Transform = transform;
    }

    private void Start()
    {
        m_LabelGO = GameObject.Instantiate(Resources.Load("Prefabs/GUI/GUIItemScreenText")) as GameObject;
        m_LabelGO.name = "ItemScreenText_" + gameObject.name;
        m_LabelGOTransform = m_LabelGO.transform;
        m_Label = m_LabelGO.GetComponent<UILabel>();
        // m_Label exists only from this point, so SetText called before Start would fail.
        SetText(string.Empty);
        m_Label.enabled = true;
        m_Label.color = m_LabelColor;
        m_LabelGOTransform.parent = GameObject.Find("_GUIFloatNames/GUIFNamesCamera/Anchor").transform;
        CCameraManager.AddUpdateAfter(this);
    }

    private void OnEnable()
    {
        if (m_Label)
            m_Label.enabled = true;
    }

    private void OnDisable()
    {
        if (m_Label)
            m_Label.enabled = false;
    }

    private void OnDestroy()
    {
        Remove();
    }

    // public methods
    public void SetText(string text)
    {
        m_Label.text = text;
    }

    public void UpdateOnDemand()
    {
        // Outside extended bootcamp levels, the label and this component switch themselves off.
        if (!CLevelInit.IsLevelExtendedBootcamp())
        {
            m_Label.enabled = false;
            enabled = false;
            return;
        }

        Camera camera = CCameraManager.GetStrategyCamera().GetCameraComponent();
        Vector3 itemPos = m_Transform.position;
        Vector3 itemPosOnScreen = camera.WorldToScreenPoint(itemPos);
        // Screen y is shifted down by the screen height: height 1080 and point y 1000 give -80.
        itemPosOnScreen.y = -CTools.GetScreenHeight(camera) + itemPosOnScreen.y;

        m_LabelGOTransform.localPosition = new Vector3(itemPosOnScreen.x, itemPosOnScreen.y, itemPosOnScreen.z);
    }

    public void AddjustScaleAndPos(float scale)
    {
        if (!m_LabelGOTransform)
            return;

        // Final scale is the given scale times the button size factor times 1.6 (20 × 0.08).
        scale *= CTools.GetPopButtonSizeFactor() * 20.0f * m_LabelScaleAdjust;
        m_LabelGOTransform.localScale = new Vector3(scale, scale, scale);
    }

    public void Remove()
    {
        CCameraManager.RemoveUpdateAfter(this);

        if (m_LabelGO)
            GameObject.Destroy(m_LabelGO);
        m_LabelGO = null;
        m_LabelGOTransform = null;
        if (gameObject)
            GameObject.Destroy(gameObject);
    }
}
