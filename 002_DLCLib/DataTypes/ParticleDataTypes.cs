using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ParticleDataTypes
{
    /// <summary>
    /// How a particle's acceleration is chosen: along its direction scaled between the min and max
    /// scale, so that its velocity ends at EndVelocity times the start, or a vector between the
    /// min and max vectors.
    /// </summary>
    public enum AccelerationMode
    {
        Proportional,
        Post,
        Fixed
    }

    /// <summary>
    /// One particle system's settings (data/particle/*Settings). Angles are in degrees, sizes in
    /// pixels of the first texture.
    /// </summary>
    public class ParticleSystemSettings
    {
        public List<string> TextureFilenames;
        public int MinNumParticles;
        public int MaxNumParticles;
        public float MinDirectionAngle;
        public float MaxDirectionAngle;
        public bool EqualDirectionAngle;
        public float EmitterVelocitySensitivity;
        public float MinInitialSpeed;
        public float MaxInitialSpeed;
        public float MinLifetime;
        public float MaxLifetime;
        public int MinSize;
        public int MaxSize;
        public float MinRotationSpeed;
        public float MaxRotationSpeed;
        public AccelerationMode AccelerationMode;
        public float MinAccelerationScale;
        public float MaxAccelerationScale;
        public float EndVelocity;
        public Vector2 MinAccelerationVector;
        public Vector2 MaxAccelerationVector;
        public Vector2 Gravity;
        public bool FadeInFadeOut;
        public Blend SourceBlend;
        public Blend DestinationBlend;
    }
}
