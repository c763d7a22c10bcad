using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace ArmaTactics.Tests
{
    public class EditorToolTests
    {
        [Fact]
        public void CharacterWizardInEditModeCreatesAnOperatorAndATerroristWithTheirRagdolls()
        {
            GameRuntime.Begin();
            EngineHost.EditMode = true; // as in Unity's editor, with no level running
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            GameObject op, terrorist;
            try
            {
                op = CCharacterCreator.CreateFromWizard(ECharType.OPERATOR, EWeaponList.WEAP_M4A1_CARBINE);
                terrorist = CCharacterCreator.CreateFromWizard(ECharType.TERRORIST, EWeaponList.WEAP_M4A1_CARBINE);
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.DoesNotContain("ERROR:", log.ToString());
            Assert.Equal("Operator1", op.name);
            Assert.Equal("Terrorist1", terrorist.name);
            Assert.NotNull(op.transform.Find("Hips/Spine/Spine1/Spine2/Neck/Head").GetComponent<SphereCollider>());
            Assert.NotNull(terrorist.transform.Find("Hips/LeftUpLeg").GetComponent<CapsuleCollider>());
        }
    }
}
