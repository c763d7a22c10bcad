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
                op = LevelScene.AddCharacter(chars, "Operator1", ECharType.OPERATOR, new Vector3(0f, 0f, 0f));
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
    }
}
