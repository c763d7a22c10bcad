using UnityEngine;
using Xunit;

namespace ArmaTactics.Tests
{
    /// <summary>
    /// The in-level HUD (the GUIHUD prefab): its operator buttons.
    /// </summary>
    public class HudTests
    {
        [Fact]
        public void HudPlacesItsOperatorButtonsInOperatorOrderOnASmallScreen()
        {
            GameRuntime.Begin();
            Screen.SetResolution(400, 240, true);   // dense screen: the HUD's large layout
            GameObject hud = BuildHud(2, 0, 3, 1);

            CGUIHUD.RefreshOperatorButtons();
            EngineHost.Step();

            float[] slotX = { 110.0f, 339.0f, 567.0f, 795.0f };
            foreach (CGUIOperatorButton button in hud.GetComponentsInChildren<CGUIOperatorButton>())
            {
                Assert.Equal(slotX[button.GetCharIdx()], button.transform.localPosition.x);
            }
        }

        // The HUD prefab: its GUI camera, loader background and the operator buttons (with the parts
        // a button looks up), the buttons in the given operators' order.
        static GameObject BuildHud(params int[] charIdxs)
        {
            GameObject hud = new GameObject("_GUIHUD");
            hud.SetActive(false);
            Camera camera = Child(hud, "GUICamera").AddComponent<Camera>();
            UISprite loaderBcg = Child(hud, "LoaderBcg").AddComponent<UISprite>();
            foreach (int idx in charIdxs)
            {
                GameObject button = Child(hud, "OperatorButton" + idx);
                Child(button, "APBox1");
                Child(button, "APBox2");
                Child(button, "WeaponIcon").AddComponent<UISprite>();
                Child(button, "Name").AddComponent<UILabel>();
                GameObject hpBar = Child(button, "HPBar");
                hpBar.AddComponent<UISlider>();
                Child(hpBar, "HPLabel").AddComponent<UILabel>();
                GameObject weaponBar = Child(button, "WeaponBar");
                weaponBar.AddComponent<UISlider>();
                Child(weaponBar, "Label").AddComponent<UILabel>();
                Child(button, "Bcg").AddComponent<UISprite>();
                button.AddComponent<CGUIOperatorButton>().m_CharIdx = idx;
            }
            CGUIHUD script = hud.AddComponent<CGUIHUD>();
            script.m_HUDCamera = camera;
            script.m_LoaderBcg = loaderBcg;
            hud.SetActive(true);
            return hud;
        }

        static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }
    }
}
