/*
 * Two static fields carry tweak attributes. The test checks that TweakMan, once initialized, finds
 * both by full name and lists TweakFlag before tweakSpeed. It then checks that stepping the float
 * stops at its bounds and that incrementing the bool turns it on.
 */
using System.Collections.Generic;
using System.Linq;
using Tweaker;
using Xunit;

namespace DLCGame.Tests
{
    public class TweakerTests
    {
        [TweakFloat(0f, 10f)]
        private static float tweakSpeed = 9.995f;

        [TweakBool]
        public static bool TweakFlag = false;

        [Fact]
        public void TweakManGathersStaticsAndStepsAFloatWithinItsBounds()
        {
            TweakMan.Instance.Initialize(null, new List<string> { "Tweaker" });

            Tweakable speed = TweakMan.Instance.Tweakables.Single(t => t.Name.EndsWith(".tweakSpeed"));
            Tweakable flag = TweakMan.Instance.Tweakables.Single(t => t.Name.EndsWith(".TweakFlag"));
            Assert.Equal(new[] { "DLCGame.Tests.TweakerTests.TweakFlag", "DLCGame.Tests.TweakerTests.tweakSpeed" },
                TweakMan.Instance.Tweakables.Select(t => t.Name).Where(n => n.StartsWith("DLCGame.Tests.")).ToArray());

            for (int i = 0; i < 10; i++)
                TweakMan.Instance.Increment(speed);
            // The step is 0.01, as the decrement to 9.99 shows. From 9.995 the first step would
            // reach 10.005 but is held at the bound 10, and so are the nine after it.
            Assert.Equal(10f, tweakSpeed);

            TweakMan.Instance.Decrement(speed);
            Assert.Equal(9.99f, tweakSpeed, 4);

            TweakMan.Instance.Increment(flag);
            Assert.True(TweakFlag);
        }
    }
}
