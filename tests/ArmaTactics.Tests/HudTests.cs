using UnityEngine;
using Xunit;

namespace ArmaTactics.Tests
{
    /// <summary>
    /// The in-level HUD (the GUIHUD prefab): its operator buttons, the pause menu, the end of turn and the enemy's turn, the debrief.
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
        public void ItemWithAScreenTextStaysInAMissionWhereItsTextIsHidden()
        {
            GameObject item = null;
            LevelScene.Load(chars =>
            {
                LevelScene.AddOperators(chars);
                item = new GameObject("Bomb");  // a level item showing a value (CValueStorage's display item)
                item.AddComponent<CItemScreenText>();
            });

            Assert.True(item != null);
            Assert.False(GameObject.Find("ItemScreenText_Bomb").GetComponent<UILabel>().enabled);
        }

        [Fact]
        public void MenuButtonPausesTheGameUnderThePauseMenuWhoseContinueButtonResumesIt()
        {
            LevelScene.Load(chars => LevelScene.AddOperators(chars));
            const string anchor = "_GUIHUD/GUICamera/Anchor/";

            LevelScene.Click(anchor + "ButtonMenu");
            Assert.True(CGUIIngameMenu.IsInGameMenuActive());
            Assert.Equal(0.0f, Time.timeScale);
            Assert.Null(GameObject.Find(anchor + "ButtonMenu"));

            LevelScene.Click(anchor + "Panel InGame Menu/ButtonContinue");
            Assert.False(CGUIIngameMenu.IsInGameMenuActive());
            Assert.Equal(1.0f, Time.timeScale);
            Assert.NotNull(GameObject.Find(anchor + "ButtonMenu"));

            float closed = Time.realtimeSinceStartup;   // the button takes a click again after a quarter second
            LevelScene.RunUntil(() => Time.realtimeSinceStartup - closed > 0.3f);
            LevelScene.Click(anchor + "ButtonMenu");   // again while the menu still closes (0.75 s): ignored, the HUD stays
            Assert.False(CGUIIngameMenu.IsInGameMenuActive());
            Assert.NotNull(GameObject.Find(anchor + "ButtonMenu"));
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
            operators[0].GetCharDataComponent().AdjustCurrAP(-1);  // a point spent this turn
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

        [Fact]
        public void OperatorReachingTheExitZoneOpensTheDebriefWhoseStatsButtonShowsTheStats()
        {
            LevelScene.Load(chars =>
            {
                LevelScene.AddOperators(chars);
                GameObject zone = new GameObject("ExitZone");  // a level's exit zone: a box trigger with its (hidden) renderer
                zone.transform.position = new Vector3(0f, 0f, -6f);
                zone.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
                zone.AddComponent<MeshRenderer>();
                CTriggerZone exit = zone.AddComponent<CTriggerZone>();
                exit.m_InitedBy = ETriggerStarterType.OPERATOR;
                exit.m_RunEventsOnInit = new[] { EGameEvent.REACHED_EXITZONE_SAFELY };
            });
            TCharAction move = new TCharAction();   // what a tap into the zone asks of the active operator
            move.Action = ECharActions.MOVE;
            move.Destination = new Vector3(0f, 0f, -6f);
            move.APCost = 1;
            CCharacterManager.GetActiveCharActionManagerComp().InitAction(move);
            LevelScene.RunUntil(CGUIHUD.IsMissionEndTextVisible);

            UILabel label = GameObject.Find(c_Middle + "MissionEndPanel/Label").GetComponent<UILabel>();
            Assert.Contains(CText.GetText("STATS_MISSION_ACCOMPLISHED"), label.text);
            LevelScene.Click(c_Middle + "MissionEndPanel/ButtonStats");
            Assert.StartsWith("[000000]" + CText.GetText("DATAPAD_STATS"), label.text);
        }
    }
}
