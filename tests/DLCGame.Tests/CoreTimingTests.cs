/*
 * Drives InterpolatorCollection and TimerCollection with chosen elapsed times and records each
 * step, completion and tick. The tests check when callbacks fire, how stopping silences them, how
 * a stopped interpolator's slot is handed out again, and which timer arguments are refused.
 */
using System;
using System.Collections.Generic;
using Core;
using Xunit;

namespace DLCGame.Tests
{
    public class CoreTimingTests
    {
        [Fact]
        public void InterpolatorStepsThroughItsLengthAndCompletesOnce()
        {
            var interpolators = new InterpolatorCollection();
            var values = new List<float>();
            int completed = 0;
            // Quadratic from 0 to 10 over 1 s: after 0.5 s the step reports 0.5 × 0.5 × 10 = 2.5;
            // at 1.25 s it ends at 10 and completes, and the third update finds nothing left to
            // step.
            interpolators.Create(0f, 10f, 1f, InterpolatorScales.Quadratic, i => values.Add(i.Value), i => completed++);

            interpolators.Update(0.5f);
            interpolators.Update(0.75f);
            interpolators.Update(1f);

            Assert.Equal(new[] { 2.5f, 10f }, values);
            Assert.Equal(1, completed);
        }

        [Fact]
        public void StoppedInterpolatorNeitherStepsNorCompletesAndItsSlotIsReused()
        {
            var interpolators = new InterpolatorCollection();
            int steps = 0, completed = 0;
            Interpolator first = interpolators.Create(0f, 1f, 1f, i => steps++, i => completed++);
            first.Stop();
            interpolators.Update(2f);

            Interpolator second = interpolators.Create(0f, 1f, 1f, null, null);

            Assert.Equal(0, steps);
            Assert.Equal(0, completed);
            // Create hands back the stopped instance itself, so a reference kept after Stop can
            // end up driving a new interpolation.
            Assert.Same(first, second);
            Assert.True(second.IsActive);
        }

        [Fact]
        public void OneShotTimerTicksOnceAfterItsLength()
        {
            var timers = new TimerCollection();
            int ticks = 0;
            // One second, not repeating: 0.6 s gives no tick, 1.2 s gives one, and the further 5 s
            // gives none.
            timers.Create(1f, false, t => ticks++);

            timers.Update(0.6f);
            Assert.Equal(0, ticks);
            timers.Update(0.6f);
            timers.Update(5f);
            Assert.Equal(1, ticks);
        }

        [Fact]
        public void RepeatingTimerTicksEachLengthUntilStopped()
        {
            var timers = new TimerCollection();
            int ticks = 0;
            Timer timer = timers.Create(1f, true, t => ticks++);

            // Six half-second updates make 3 s, one tick per second; the update after Stop adds
            // none.
            for (int i = 0; i < 6; i++)
                timers.Update(0.5f);
            timer.Stop();
            timers.Update(1f);

            Assert.Equal(3, ticks);
        }

        [Fact]
        public void TimerRejectsZeroLengthAndMissingAction()
        {
            var timers = new TimerCollection();
            Assert.Throws<ArgumentException>(() => timers.Create(0f, false, t => { }));
            Assert.Throws<ArgumentNullException>(() => timers.Create(1f, false, null));
        }
    }
}
