using UnityEngine;
using Xunit;

namespace ArmaTactics.Tests
{
    public class InputTests
    {
        [Fact]
        public void TapOnAnotherOperatorMakesHimTheActiveOne()
        {
            CCharacter first = null, second = null;
            LevelScene.Load(chars =>
            {
                CCharacter[] operators = LevelScene.AddOperators(chars);
                first = operators[0];
                second = operators[1];
            });
            Assert.Equal(first, CCharacterManager.GetActiveChar());

            // Where the player sees the second operator on the screen of the level's camera
            Vector3 onScreen = CCameraManager.GetStrategyCamCamComp().WorldToScreenPoint(second.transform.position + Vector3.up);
            Input.SetMousePosition(onScreen);
            Input.SetMouseButton(0, true);
            EngineHost.Step();
            Input.SetMouseButton(0, false);
            LevelScene.RunUntil(() => CCharacterManager.GetActiveChar() != first);

            Assert.Equal(second, CCharacterManager.GetActiveChar());
        }

        [Fact]
        public void TapOnTheActiveOperatorOpensHisPanelWhoseHideButtonPutsHimInCover()
        {
            CCharacter op = null;
            LevelScene.Load(chars => op = LevelScene.AddOperators(chars)[0]);

            Input.SetMousePosition(CCameraManager.GetStrategyCamCamComp().WorldToScreenPoint(op.transform.position + Vector3.up));
            Input.SetMouseButton(0, true);
            EngineHost.Step();
            Input.SetMouseButton(0, false);
            LevelScene.RunUntil(() => CGUIActCharPanel.IsPanelVisible());
            EngineHost.Step();

            Assert.True(UICamera.Click(GameObject.Find("_GUICharInteractPanel/Camera/Anchor/ActCharPanel/Hide")));
            Assert.Equal(ESpecialStates.EXTRA_COVER, op.GetStateManagerComponent().GetCurrentSpecialState());
            Assert.Equal(1, op.GetCharDataComponent().GetCurrAP());
            Assert.False(CGUIActCharPanel.IsPanelVisible());
        }

        [Fact]
        public void GamepadPluggedInIsFoundAndItsRightBumperSelectsTheNextOperator()
        {
            CCharacter[] operators = null;
            LevelScene.Load(chars => operators = LevelScene.AddOperators(chars));
            var gamepad = new InControl.InputDevice("Xbox 360 Controller");
            InControl.InputManager.AttachDevice(gamepad);
            EngineHost.Step(2);
            Assert.True(CGamepadControls.s_GamePadFound);

            gamepad.RightBumper.SetValue(1f);
            EngineHost.Step();
            gamepad.RightBumper.SetValue(0f);
            LevelScene.RunUntil(() => CCharacterManager.GetActiveChar() != operators[0]);

            Assert.Equal(operators[1], CCharacterManager.GetActiveChar());
        }
    }
}
