using UnityEngine;
using Xunit;

namespace ArmaTactics.Tests
{
    public class CombatTests
    {
        [Fact]
        public void OperatorShotHitsTheTerroristAndCostsActionPoints()
        {
            CCharacter op = null, terrorist = null;
            LevelScene.Load(chars =>
            {
                op = LevelScene.AddOperators(chars)[0];
                terrorist = LevelScene.AddCharacter(chars, "Terrorist1", ECharType.TERRORIST, new Vector3(0f, 0f, 5f));
                terrorist.GetComponent<CCharData>().m_MaxHP = 400; // tough enough not to fall to one shot
            });
            CCharData target = terrorist.GetCharDataComponent();
            Assert.Equal(op, CCharacterManager.GetActiveChar());
            Assert.Equal(2, op.GetCharDataComponent().GetCurrAP());
            Assert.Equal(target.GetMaxHP(), target.GetHP());

            UnityEngine.Random.InitState(7);
            CCharacterManager.GetActiveCharActionManagerComp().CreateAndInitAction(ECharActions.SHOOT, ECharActions.NOTDEF, 1, terrorist);
            LevelScene.RunUntil(() => !op.GetActionManagerComponent().ActionRuns());

            Assert.Equal(1, op.GetCharDataComponent().GetCurrAP());
            Assert.True(target.GetHP() < target.GetMaxHP());
            Assert.Equal(1, CStats.GetIntStatVal(EStats.OPERATORS_TIMES_FIRED));
            Assert.Equal(1, CStats.GetIntStatVal(EStats.TERRORISTS_TIMES_HIT));
        }

        [Fact]
        public void OperatorWithAHitChanceAboveHalfStillMissesSomeShotsOutsideVeteranMode()
        {
            CCharacter op = null, terrorist = null;
            LevelScene.Load(chars =>
            {
                op = LevelScene.AddOperators(chars)[0];
                terrorist = LevelScene.AddCharacter(chars, "Terrorist1", ECharType.TERRORIST, new Vector3(0f, 0f, 12f));
            });
            float chance = CCombatMath.GetAbilityProb(EAbilities.BASIC_SHOT, op, terrorist);
            Assert.InRange(chance, 0.51f, 0.8f);

            UnityEngine.Random.InitState(7);
            int hits = 0;
            for (int shot = 0; shot < 20; shot++)
            {
                if (CCombatMath.DoestHit(EAbilities.BASIC_SHOT, op, terrorist))
                    hits++;
            }
            Assert.InRange(hits, 10, 19);   // a miss streak only raises the next shot's chance
        }

        [Fact]
        public void TapOnATerroristShowsTheFireButtonsHitChanceFromTheCombatMathAndItsAPMark()
        {
            CCharacter op = null, terrorist = null;
            LevelScene.Load(chars =>
            {
                op = LevelScene.AddOperators(chars)[0];
                terrorist = LevelScene.AddCharacter(chars, "Terrorist1", ECharType.TERRORIST, new Vector3(0f, 0f, 12f));
            });
            Input.SetMousePosition(CCameraManager.GetStrategyCamCamComp().WorldToScreenPoint(terrorist.transform.position + Vector3.up));
            Input.SetMouseButton(0, true);
            EngineHost.Step();
            Input.SetMouseButton(0, false);
            LevelScene.RunUntil(CGUIEnemyPanel.IsPanelVisible);

            const string fire = "_GUICharInteractPanel/Camera/Anchor/EnemyPanel/FireButton/";
            UILabel info = GameObject.Find(fire + "InfoText").GetComponent<UILabel>();
            Assert.True(info.enabled);
            Assert.Equal(Mathf.RoundToInt(CCombatMath.GetAbilityProb(EAbilities.BASIC_SHOT, op, terrorist) * 100) + "%", info.text);
            Assert.True(GameObject.Find(fire + "APCost1").GetComponent<UISprite>().enabled);
            Assert.False(GameObject.Find(fire + "APCost2").GetComponent<UISprite>().enabled);
        }

        [Fact]
        public void LevelStartFillsTheArmoryAndAThrownGrenadeHurtsATerroristInItsRadius()
        {
            CCharacter op = null, terrorist = null;
            LevelScene.Load(chars =>
            {
                new GameObject("Ground").AddComponent<BoxCollider>().size = new Vector3(40f, 0.1f, 40f);
                op = LevelScene.AddOperators(chars)[0];
                terrorist = LevelScene.AddCharacter(chars, "Terrorist1", ECharType.TERRORIST, new Vector3(0f, 0f, 6f));
                terrorist.GetComponent<CCharData>().m_MaxHP = 400;
            });
            Assert.Equal(CArmory.ItemNames.Length, CArmory.GetArmoryItemCount(EInvItemType.NOTDEF));
            CCharData target = terrorist.GetCharDataComponent();

            Throw(op, "FragGrenade", EGrenades.FRAGMENTATION, terrorist.transform.position + Vector3.left);
            LevelScene.RunUntil(() => target.GetHP() < target.GetMaxHP());

            Assert.Equal(0, op.GetInventoryComponent().GetItemCount("FragGrenade"));
        }

        [Fact]
        public void ThrownFlashbangDisorientsATerroristInItsRadius()
        {
            CCharacter op = null, terrorist = null;
            LevelScene.Load(chars =>
            {
                GameObject ground = new GameObject("Ground");
                ground.AddComponent<BoxCollider>().size = new Vector3(40f, 0.1f, 40f);
                ground.AddComponent<CPhysicalLayers>().m_CoverGenerator = true; // the level's floor, as its geometry has it
                op = LevelScene.AddOperators(chars)[0];
                terrorist = LevelScene.AddCharacter(chars, "Terrorist1", ECharType.TERRORIST, new Vector3(0f, 0f, 6f));
            });
            Throw(op, "FlashBang", EGrenades.FLASH_BANG, terrorist.transform.position + Vector3.left);
            LevelScene.RunUntil(terrorist.GetStateManagerComponent().IsShaken);
        }

        /// <summary>The operator, given the grenade as the equip screen equips it, throws it at the spot: what the
        /// grenade button's "ThrowGrenade" asks of him once the spot is picked.</summary>
        private static void Throw(CCharacter op, string item, EGrenades grenade, Vector3 spot)
        {
            op.GetInventoryComponent().StoreItem(item, 1);
            TCharAction act = new TCharAction();
            act.Action = ECharActions.THROW_GRENADE;
            act.Destination = spot;
            act.Parameter = (int)grenade;
            act.ItemToRemoveFromInv = item;
            act.APCost = op.GetCharDataComponent().GetCurrentActionAPCost(true);
            CCharacterManager.GetActiveCharActionManagerComp().InitAction(act);
        }

        [Fact]
        public void KnifeIconOverATerroristTheOperatorWalkedUpToKillsHimWhenClicked()
        {
            CCharacter terrorist = null;
            LevelScene.Load(chars =>
            {
                LevelScene.AddOperators(chars);
                terrorist = LevelScene.AddCharacter(chars, "Terrorist1", ECharType.TERRORIST, new Vector3(0f, 0f, 3f));
            });
            TCharAction move = new TCharAction();   // what a tap next to him asks of the active operator
            move.Action = ECharActions.MOVE;
            move.Destination = new Vector3(0f, 0f, 1.5f);
            move.APCost = 1;
            CCharacterManager.GetActiveCharActionManagerComp().InitAction(move);
            const string icon = "_GUIFloatNames/GUIFNamesCamera/Anchor/InteractIcon_Terrorist1";
            LevelScene.RunUntil(() => GameObject.Find(icon) != null);
            Assert.Equal("Knife_W", GameObject.Find(icon + "/Icon").GetComponent<UISprite>().spriteName);

            LevelScene.Click(icon);
            LevelScene.RunUntil(() => terrorist.GetCurrState() == ECharStates.DEAD);
        }

        [Fact]
        public void EngagedTerroristShootsAndMovesInTheEnemyTurnAndHandsTheTurnBack()
        {
            CCharacter op = null, terrorist = null;
            LevelScene.Load(chars =>
            {
                op = LevelScene.AddOperators(chars)[0];
                terrorist = LevelScene.AddCharacter(chars, "Terrorist1", ECharType.TERRORIST, new Vector3(0f, 0f, 24f));
                terrorist.GetComponent<CCharData>().m_MaxHP = 400;
            });
            UnityEngine.Random.InitState(7);
            CCharacterManager.GetActiveCharActionManagerComp().CreateAndInitAction(ECharActions.SHOOT, ECharActions.NOTDEF, 1, terrorist);
            LevelScene.RunUntil(() => !op.GetActionManagerComponent().ActionRuns());
            Vector3 start = terrorist.transform.position;

            LevelScene.Click("_GUIHUD/GUICamera/Anchor/Panel HUD/Anchor BR/EndTurn/ButtonEndTurn");
            LevelScene.RunUntil(() => CTurnManager.GetCurrState() == ETurnState.ENM_ACTION_UNDERWAY);
            LevelScene.RunUntil(() => CTurnManager.GetCurrState() == ETurnState.WAITING_FOR_PLR_ACTION);

            Assert.Equal(1, CStats.GetIntStatVal(EStats.TERRORISTS_TIMES_FIRED));   // a shot, then a move closer
            Assert.True(Vector3.Distance(terrorist.transform.position, op.transform.position) < Vector3.Distance(start, op.transform.position));
            Assert.Equal(2, op.GetCharDataComponent().GetCurrAP());

            Input.SetKey(KeyCode.End, true);    // end turn pressed again while the player's turn is announced: ignored
            EngineHost.Step(2);
            Input.SetKey(KeyCode.End, false);
            EngineHost.Step(60);
            Assert.Equal(ETurnState.WAITING_FOR_PLR_ACTION, CTurnManager.GetCurrState());
        }
    }
}
