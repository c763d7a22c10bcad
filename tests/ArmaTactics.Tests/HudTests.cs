using UnityEngine;
using Xunit;

namespace ArmaTactics.Tests
{
    /// <summary>
    /// The in-level HUD (the GUIHUD prefab): its operator buttons, the end of turn and the enemy's turn.
    /// </summary>
    public class HudTests
    {
        const string c_Middle = "_GUIHUD/GUICamera/Anchor/Panel HUD/Anchor Middle/";

        [Fact]
        public void HudPlacesItsOperatorButtonsInOperatorOrderOnASmallScreen()
        {
            GameRuntime.Begin();
            Screen.SetResolution(400, 240, true);   // dense screen: the HUD's large layout
            GameObject hud = CTools.CreateGOFromRes("Prefabs/GUI/GUIHUD", "_GUIHUD");   // as CGUIGame.CreateGUI loads it

            CGUIHUD.RefreshOperatorButtons();
            EngineHost.Step();

            float[] slotX = { 110.0f, 339.0f, 567.0f, 795.0f };
            foreach (CGUIOperatorButton button in hud.GetComponentsInChildren<CGUIOperatorButton>())
            {
                Assert.Equal(slotX[button.GetCharIdx()], button.transform.localPosition.x);
            }
        }

        [Fact]
        public void EndTurnButtonRunsTheEnemyTurnUnderItsIndicatorAndHandsTheTurnBack()
        {
            CCharacter[] operators = null;
            LevelScene.Load(chars =>
            {
                operators = LevelScene.AddOperators(chars);
                LevelScene.AddCharacter(chars, "Terrorist1", ECharType.TERRORIST, new Vector3(0f, 0f, 12f));
            });
            operators[0].GetCharDataComponent().AdjustCurrAP(-1);
            int turn = CTurnManager.GetCurrentTurn();

            const string endTurn = "_GUIHUD/GUICamera/Anchor/Panel HUD/Anchor BR/EndTurn/ButtonEndTurn";
            LevelScene.Click(endTurn);
            LevelScene.RunUntil(() => CTurnManager.GetCurrState() == ETurnState.ENM_ACTION_UNDERWAY);
            GameObject indicator = GameObject.Find(c_Middle + "EnmTurnIndicator");
            Assert.NotNull(indicator);
            LevelScene.RunUntil(() => GameObject.Find(endTurn) != null);    // the player's turn again

            Assert.Equal(ETurnState.WAITING_FOR_PLR_ACTION, CTurnManager.GetCurrState());
            Assert.Equal(turn + 1, CTurnManager.GetCurrentTurn());
            Assert.Equal(2, operators[0].GetCharDataComponent().GetCurrAP());
            Assert.False(indicator.activeSelf);
            Assert.Equal(1.0f, indicator.transform.parent.Find("TurnProgressBar").GetComponent<UISlider>().value);
        }
    }
}
