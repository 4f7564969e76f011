/*
 * Defines a small wandering mob. The constructor sets its health to 3, its size to one unit square
 * and its speed to 5. LoadContent reads the sheep animation list from data/animations/sheep,
 * starts the idle animation and attaches a wander AI controller. A hit that leaves the sheep alive
 * throws wool from its position. On death, the sheep plays a sound only when makeSound is true.
 */
using System.Collections.Generic;
using DLCDataTypes;
using DLCLib.AI;
using DLCLib.Audio;
using DLCLib.Render;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DLCLib.Character
{
  public class Sheep : Mob
  {
    protected static Vector2 SIZE = new Vector2(1.0f);

    public Sheep() : base()
    {
      MaxHealth = 3;
      Health = MaxHealth;
      size = SIZE;
      Speed = 5.0f;
    }

    public override void LoadContent()
    {
      base.LoadContent();
      string fileName = System.IO.Path.Combine("data", "animations");
      fileName = System.IO.Path.Combine(fileName, "sheep");

      List<AnimationData> animationDatas = Core.Singleton<DLCContentManager>.Instance.Load<List<AnimationData>>(fileName);
      AnimationUtil.ConstructAnimations(animationDatas, out animations);
      // The loaded animation data must include an entry named "idle".
      animPlayer.Play(animations["idle"]);

      controller = new AIController(new WanderBehavior(this) { MinWanderTime = 0.75f, MaxWanderTime = 2.0f, MinDelayTime = 0.25f, MaxDelayTime = 1.0f });
    }

    public override void OnDie(bool makeSound)
    {
      if (makeSound)
      {
        DLCAudioManager.Instance.PlaySound("npc_die", physicsObject.Position);
      }
    }

    public override void TakeDamage(int damageAmount, Vector2 direction)
    {
      base.TakeDamage(damageAmount, direction);

      // base.TakeDamage runs first, so IsAlive already reflects the new health. A killing blow
      // therefore spawns no wool.
      if (IsAlive)
      {
        // The wool velocity keeps the X of the hit direction, replaces Y with -0.2 and scales the
        // result by 8. For example, a direction of (1, 0.5) gives (8, -1.6).
        Core.Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.AddWool(physicsObject.Position, new Vector2(direction.X, -0.2f) * 8.0f, Units.MetersPerPixel);
      }
    }
  }
}
