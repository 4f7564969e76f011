/*
 * Supplies random floats in [min, max) from one Random instance shared by all callers.
 */
using System;
namespace Particles
{
    public static class ParticleHelpers
    {
        public static float RandomBetween(float min, float max)
        {
            return min + (float)Random.NextDouble() * (max - min);
        }
        public static readonly Random Random = new Random();
    }
}
