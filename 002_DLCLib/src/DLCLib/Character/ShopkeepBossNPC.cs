/*
 * Runs a three-stage boss that throws props, coins and hearts at fixed target points and breaks
 * off to gloat once the player has hoarded enough coins. While the fight is on, PrePhysicsUpdate
 * counts decisionTimer down; on expiry CheckForStateChange picks the next attack state and
 * EnterState does that state's work and sets the next timer. Thrown objects come from three pools
 * filled in LoadContent and cleaned after each physics step. Damage taken while gloating advances
 * bossState, which scales timings, coin odds and the special-attack threshold.
 */
using DLCLib.Audio;
using DLCLib.Physics;
using DLCLib.AI;
using DLCLib.Character;
using Core;
using DLCLib.DLC;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using DLCLib.Input;
using DLCLib.World.Props;

namespace DLCLib.Character
{
	public class ShopkeepBossNPC : NPC
	{
		/// <summary>
		/// Capacities of the three pools; the throw helpers compare each pool's ValidCount against
		/// these before spawning.
		/// </summary>
		protected static int MAX_ATTACK_PROPS = 10;
		protected static int MAX_BOSS_COINS = 10;
		protected static int MAX_HEARTS = 2;

		protected enum BossState
		{
			StageOne,
			StageTwo,
			StageThree
		}

		protected enum AttackStateEnum
		{
			Spawning,
			Idle,
			Telegraphing,
			Attacking,
			SpecialAttacking,
			Cooldown,
			TeleportToGloat,
			Gloating,
			TeleportToAttack
		}

		/// <summary>
		/// Lengths loaded into decisionTimer; several are scaled by GetDifficultyTimeModifier.
		/// </summary>
		private static float TELEGRAPH_TIME = 0.5f;
		private static float ATTACK_TIME = 0.2f;
		private static float SPECIAL_ATTACK_TIME = 0.75f;
		private static float ATTACK_COOLDOWN_TIME = 0.3f;
		private static float MIN_TIME_BETWEEN_ATTACKS = 0.2f;
		private static float MAX_TIME_BETWEEN_ATTACKS = 0.5f;
		private static float TELEPORT_TIME = 1f;

		/// <summary>
		/// Upper bound of the random spin given to each attack prop.
		/// </summary>
		private static float MAX_PROP_ROTATION_SPEED = 6f;

		protected ShopkeepBossNPC.BossState bossState;

		protected Pool<AttackProp> attackProps;
		protected Pool<BossCoin> bossCoins;
		protected Pool<Heart> hearts;
		protected ShopkeepBossNPC.AttackStateEnum attackState;
		protected float decisionTimer;
		protected List<Vector2> attackTargets;
		/// <summary>
		/// The shared Rand only sets the idle delay; the per-instance rand drives every other
		/// random choice.
		/// </summary>
		protected static System.Random Rand = new System.Random();
		protected System.Random rand;
		/// <summary>
		/// Ordinary throws since the last special attack, compared with 7, 6 or 5 in
		/// ShouldPerformSpecialAttack.
		/// </summary>
		protected float thrownPropCount;
		protected bool isFighting;
		/// <summary>
		/// Set only when leaving a special attack, so the cooldown animation and its extra half
		/// second follow special attacks alone.
		/// </summary>
		protected bool shouldPlayCooldown;

		public ShopkeepBossNPC(string fileName) : base(fileName)
		{
			canDie = true;
			canTakeDamage = true;
			MaxHealth = 10000;
			Health = MaxHealth;

			// Each pool gets a capacity and a predicate on the item's IsAlive or IsActive flag.
			attackProps = new Pool<AttackProp>(MAX_ATTACK_PROPS, (AttackProp valid) => valid.IsAlive);
			bossCoins = new Pool<BossCoin>(MAX_BOSS_COINS, (BossCoin valid) => valid.IsActive);
			hearts = new Pool<Heart>(MAX_HEARTS, (Heart valid) => valid.IsActive);
			attackTargets = new List<Vector2>();
			rand = new System.Random();
		}

		public override void LoadContent()
		{
			// The timer state machine below drives the boss, so the controller gets an empty
			// behavior; StopFight keeps the timer still until StartFight.
			controller = new AIController(new EmptyBehavior(this));
			StopFight();

			// Every pool slot is created and loaded here, before any throw can need it.
			for (int i = 0; i < MAX_ATTACK_PROPS; i++)
			{
				AttackProp prop = attackProps.New();
				prop.LoadContent();
			}

			for (int i = 0; i < MAX_BOSS_COINS; i++)
			{
				BossCoin coin = bossCoins.New();
				coin.LoadContent();
			}

			for (int i = 0; i < MAX_HEARTS; i++)
			{
				Heart heart = hearts.New();
				heart.LoadContent();
			}
			
			base.LoadContent();
		}

		public void StartFight()
		{
			Health = MaxHealth;
			bossState = BossState.StageOne;
			isFighting = true;
			thrownPropCount = 0;

			// Targets are read only once, so restarting the fight does not append duplicates;
			// attackState is left as it was.
			if (attackTargets.Count == 0)
			{
                AcquireTargets();
			}
		}

		public void StopFight()
		{
			isFighting = false;
		}

		private void AcquireTargets()
		{
			// Reads loc_bf_target_0 to loc_bf_target_9 in order and stops at the first missing
			// locator, so the list holds up to ten consecutive targets.
			for (int i = 0; i <= 9; i++)
			{
				Vector2 vectorTarget;
				bool success = SceneManager.Instance.CurrentScene.LocatorManager.GetPosition("loc_bf_target_" + i, out vectorTarget);
				if (!success)
				{
					return;
				}
				attackTargets.Add(vectorTarget);
			}
		}

		public override void Respawn(Vector2 position)
		{
			base.Respawn(position);
		}

		public override bool Activate()
		{
			// Returns true only when it opens the store, which it does while the current stage's
			// boss sword is not owned.
			if (DoesPlayerNeedToBuySomething())
			{
				DLCScreenManager.Instance.AddScreen(new Screens.StoreScreen(true));
				return true;
			}

			return false;
		}

		protected bool DoesPlayerNeedToBuySomething()
		{
			Inventory playerInv = SceneManager.Instance.CurrentScene.Player.Inventory;

			switch(bossState)
			{
				case BossState.StageOne:
					return !playerInv.HasBossSword1;

				case BossState.StageTwo:
					return !playerInv.HasBossSword2;

				case BossState.StageThree:
					return !playerInv.HasBossSword3;
			}

			return false;
		}
		
		public override bool OnCollision(PhysicsObject objA, PhysicsObject objB)
		{
			// The Talk callout shows only while the boss is alive, gloating and the stage's sword
			// is missing; it sits one body height from the boss position in Y, since the X term is
			// zero.
			if (IsAlive && objB.Entity is Player && DoesPlayerNeedToBuySomething() && attackState == AttackStateEnum.Gloating)
			{
				Vector2 offset = objA.Position - new Vector2(0 / 2, objA.Size.Y);
				SceneManager.Instance.CurrentScene.HUDManager.CalloutHUD.ShowButtonCallout(offset, Microsoft.Xna.Framework.Input.Buttons.X, InputAction.Action, "Talk");
			}
			return objB.IsStatic;
		}
		
		protected override void PerformAttack()
		{
			if (IsAlive)
			{
				LaunchOneRandomProp();
				// Each ordinary throw counts toward the special-attack threshold.
				thrownPropCount++;
			}
		}

		private float PerformSpecialAttack()
		{
			float cooldownTime = SPECIAL_ATTACK_TIME;
			// Even odds between a wave, whose own length becomes the state's duration, and a
			// cluster, which uses SPECIAL_ATTACK_TIME; the count then resets for the next run of
			// ordinary throws.
			if (rand.NextDouble() > 0.5)
			{
				cooldownTime = LaunchWaveOfProps();
			}
			else
			{
				LaunchClusterOfProps();
			}

			thrownPropCount = 0;
			return cooldownTime;
		}

		protected void LaunchOneRandomProp()
		{
			ThrowProp(GetLaunchVelocity(GetRandomTarget()));
		}

		protected void ThrowProp(Vector2 velocity)
		{
			// Tries a coin, then a heart, then an attack prop, each only if its pool has room;
			// each try draws its own number, so in stage one with room everywhere a heart comes
			// 0.6 × GetHeartChance of the time.
			if (bossCoins.ValidCount < MAX_BOSS_COINS && rand.NextDouble() < GetCoinChance())
			{
				ThrowCoin(velocity);
				return;
			}

			if (hearts.ValidCount < MAX_HEARTS && rand.NextDouble() < GetHeartChance())
			{
				ThrowHeart(velocity);
				return;
			}

			if (attackProps.ValidCount < MAX_ATTACK_PROPS)
			{
				AttackProp prop = attackProps.New();
				prop.Respawn(this, physicsObject.AABB.TopCenter, velocity, (float)rand.NextDouble() * MAX_PROP_ROTATION_SPEED, rand);
				animPlayer.Play(animations["attack"], animations["idle"]);
				DLCAudioManager.Instance.PlaySound("sword_swing");
				return;
			}

			throw new System.Exception();
		}

		protected double GetCoinChance()
		{
			switch (bossState)
			{
				case BossState.StageOne:
					return 0.4;
				case BossState.StageTwo:
					return 0.3;
				default:
				case BossState.StageThree:
					return 0.2;
			}
		}

		protected double GetHeartChance()
		{
			// Fraction of health missing, less 0.15, clamped to 0..1. Example: Health 3 of
			// MaxHealth 10 gives 1 - 0.3 - 0.15 = 0.55; above 85% health it is 0.
			return MathHelper.Clamp(1 - (float)SceneManager.Instance.CurrentScene.Player.Health / (float)SceneManager.Instance.CurrentScene.Player.MaxHealth - 0.15f, 0, 1);
		}

		protected void ThrowCoin(Vector2 velocity)
		{
			if (bossCoins.ValidCount < MAX_BOSS_COINS)
			{
				BossCoin coin = bossCoins.New();
				coin.Respawn(this, physicsObject.AABB.TopCenter, velocity);
				animPlayer.Play(animations["attack"], animations["idle"]);
				DLCAudioManager.Instance.PlaySound("sword_swing");
			}
		}

		protected void ThrowHeart(Vector2 velocity)
		{
			if (hearts.ValidCount < MAX_HEARTS)
			{
				Heart heart = hearts.New();
				heart.Respawn(this, physicsObject.AABB.TopCenter, velocity);
				animPlayer.Play(animations["attack"], animations["idle"]);
				DLCAudioManager.Instance.PlaySound("sword_swing");
			}
		}

		protected float LaunchWaveOfProps()
		{
			// Target i is thrown at floatDelay * (1 + i), or, 30% of the time, in reverse at
			// floatDelay * (Count - i). Example in stage one with ten targets: floatDelay 0.6,
			// throws from 0.6 to 6.0, and the return of 6.6 lands one step after the last throw.
			float floatDelay = 0.5f * GetDifficultyTimeModifier();
			bool reversed = rand.NextDouble() > 0.7;
			for (int i = 0; i < attackTargets.Count; i++)
			{
				int reverseIndex = (reversed) ? attackTargets.Count - i - 1 : i;
				// Copies the loop variable so each timer callback keeps its own target instead of
				// sharing i.
				int cachedIndex = i;
				SceneManager.Instance.CurrentScene.Timers.Create(floatDelay + floatDelay * reverseIndex, false, (Core.Timer attack) =>
				{
					ThrowProp(GetLaunchVelocity(attackTargets[cachedIndex], MathHelper.ToRadians(135)));
				});
			}

			return (floatDelay + floatDelay * attackTargets.Count);
		}

		protected void LaunchClusterOfProps()
		{
			double randomChoice = rand.NextDouble();
			// One of four fixed patterns with odds 30%, 20%, 25% and 25%; index 7 is used, so at
			// least eight targets must have been acquired.
			if (randomChoice < 0.3)
			{
				ThrowProp(GetLaunchVelocity(attackTargets[0]));
				ThrowProp(GetLaunchVelocity(attackTargets[4]));
				ThrowProp(GetLaunchVelocity(attackTargets[7]));
			}
			else if (randomChoice < 0.5)
			{
				ThrowProp(GetLaunchVelocity(attackTargets[0]));
				ThrowProp(GetLaunchVelocity(attackTargets[1]));
				ThrowProp(GetLaunchVelocity(attackTargets[2]));
				ThrowProp(GetLaunchVelocity(attackTargets[3]));
			}
			else if (randomChoice < 0.75)
			{
				ThrowProp(GetLaunchVelocity(attackTargets[5]));
				ThrowProp(GetLaunchVelocity(attackTargets[6]));
				ThrowProp(GetLaunchVelocity(attackTargets[7]));
			}
			else
			{
				ThrowProp(GetLaunchVelocity(attackTargets[1]));
				ThrowProp(GetLaunchVelocity(attackTargets[3]));
				ThrowProp(GetLaunchVelocity(attackTargets[5]));
			}
		}

		protected Vector2 GetLaunchVelocity(Vector2 target)
		{
			// Next excludes its upper bound, so theta is a whole degree from 115 to 144.
			float theta = MathHelper.ToRadians(rand.Next(115, 145));
			return GetLaunchVelocity(target, theta);
		}

		protected float GetDifficultyTimeModifier()
		{
			// Later stages return smaller values, shortening the waits they scale.
			switch (bossState)
			{
				case BossState.StageOne:
					return 1.2f;
				case BossState.StageTwo:
					return 0.7f;
				case BossState.StageThree:
					return 0.25f;
			}

			return 1;
		}

		protected Vector2 GetLaunchVelocity(Vector2 target, float theta)
		{
			Vector2 start = physicsObject.AABB.TopCenter;

			float initX = start.X;
			float targetX = target.X;
			float initY = start.Y;
			float targetY = target.Y;

			float xDistance = targetX - initX;
			float yDistance = targetY - initY;
			float gravity = PhysicsManager.SLOW_GRAVITY.Y;
			// Speed to reach (xDistance, yDistance) at angle theta under the slow gravity:
			// sqrt(0.5 g x² / (x tanθ + y)) / cosθ. Between 90 and 180 degrees cosθ is negative,
			// so the speed comes out negative and flips the direction below; at 135 degrees the
			// result is (-s, -s), with s the square root.
			float velocity = (float)(1 / System.Math.Cos(theta) * System.Math.Sqrt(0.5 * gravity * xDistance * xDistance / (xDistance * System.Math.Tan(theta) + yDistance)));

			// A negative value under the square root yields NaN, and a fixed speed of 5 is used
			// instead.
			if (float.IsNaN(velocity))
			{
				velocity = 5;
			}

			Vector2 direction = new Vector2((float)-System.Math.Cos(theta), (float)System.Math.Sin(theta));
			direction.Normalize();

			return direction * velocity;
		}

		protected Vector2 GetRandomTarget()
		{
			// Next excludes its upper bound, so any acquired target can be picked; at least one
			// target is needed.
			return attackTargets[rand.Next(0, attackTargets.Count)];
		}

		public override void PrePhysicsUpdate(float dt)
		{
			if (isFighting && DLCScreenManager.Instance.IsGameplayScreenOnTop())
			{
				// The timer only runs while fighting with gameplay on top, so a covering screen or
				// StopFight freezes the state machine while the base update still runs.
				decisionTimer -= dt;
				if (decisionTimer <= 0)
				{
					CheckForStateChange();
				}
			}

			base.PrePhysicsUpdate(dt);
		}

		private void CheckForStateChange()
		{
			// Ordinary cycle: Idle, Attacking, Cooldown, Idle; a special goes Idle, Telegraphing,
			// SpecialAttacking, Cooldown. Gloating has no case here and gets no timer, so the boss
			// stays gloating until TakeDamage moves it on.
			switch (attackState)
			{
				case AttackStateEnum.Spawning:
					EnterState(AttackStateEnum.Idle);
					break;
				case AttackStateEnum.Idle:
					// Checked before any attack, so a coin hoard breaks into the cycle as soon as
					// the boss is idle.
					if (ShouldTeleportAndGloat())
					{
						EnterState(AttackStateEnum.TeleportToGloat);
						break;
					}
					if (ShouldPerformSpecialAttack())
					{
						EnterState(AttackStateEnum.Telegraphing);
						break;
					}
					EnterState(AttackStateEnum.Attacking);
					break;
				case AttackStateEnum.Telegraphing:
					EnterState(AttackStateEnum.SpecialAttacking);
					break;
				case AttackStateEnum.Attacking:
					shouldPlayCooldown = false;
					EnterState(AttackStateEnum.Cooldown);
					break;
				case AttackStateEnum.SpecialAttacking:
					shouldPlayCooldown = true;
					EnterState(AttackStateEnum.Cooldown);
					break;
				case AttackStateEnum.Cooldown:
					EnterState(AttackStateEnum.Idle);
					break;
				case AttackStateEnum.TeleportToGloat:
					EnterState(AttackStateEnum.Gloating);
					break;
				case AttackStateEnum.TeleportToAttack:
					EnterState(AttackStateEnum.Idle);
					break;
			}
		}

		private bool ShouldTeleportAndGloat()
		{
			// Thresholds are 15, 20 and 30 by stage; 10 only applies to a value outside the three
			// stages.
			int coinTolerance = 10;
			switch (bossState)
			{
				case BossState.StageOne:
					coinTolerance = 15;
					break;
				case BossState.StageTwo:
					coinTolerance = 20;
					break;
                case BossState.StageThree:
                    coinTolerance = 30;
                    break;
			}

			return SceneManager.Instance.CurrentScene.Player.Inventory.BossCoins >= coinTolerance;
		}

		private bool ShouldPerformSpecialAttack()
		{
			switch (bossState)
			{
				case BossState.StageOne:
					return thrownPropCount >= 7;
				case BossState.StageTwo:
					return thrownPropCount >= 6;
				default:
				case BossState.StageThree:
					return thrownPropCount >= 5;
			}
		}

		protected void EnterState(AttackStateEnum newState)
		{
			this.attackState = newState;
			switch (this.attackState)
			{
				case AttackStateEnum.Spawning:
					break;
				case AttackStateEnum.Idle:
					animPlayer.Play(animations["idle"]);
					// Only the random part is scaled: in stage three this gives 0.2 + [0, 0.3) ×
					// 0.25, so 0.2 to 0.275.
					decisionTimer = MIN_TIME_BETWEEN_ATTACKS + ((float)(Rand.NextDouble() * (MAX_TIME_BETWEEN_ATTACKS - MIN_TIME_BETWEEN_ATTACKS)) * GetDifficultyTimeModifier());
					break;
				case AttackStateEnum.Telegraphing:
					decisionTimer = TELEGRAPH_TIME * GetDifficultyTimeModifier();
					animPlayer.Play(animations["telegraph"]);
					break;
				case AttackStateEnum.SpecialAttacking:
					// The special attack returns its own duration, which becomes the wait before
					// Cooldown.
					decisionTimer = PerformSpecialAttack();
					break;
				case AttackStateEnum.Attacking:
					PerformAttack();
					decisionTimer = ATTACK_TIME;
					break;
				case AttackStateEnum.Cooldown:
					float animDuration = 0;
					if (shouldPlayCooldown)
					{
						animPlayer.Play(animations["cooldown"]);
						shouldPlayCooldown = false;
						animDuration = 0.5f;
					}
					// Example in stage one after a special attack: 0.3 × 1.2 + 0.5 = 0.86.
					decisionTimer = ATTACK_COOLDOWN_TIME * GetDifficultyTimeModifier() + animDuration;
					break;
				case AttackStateEnum.TeleportToGloat:
					animPlayer.Play(animations["idle"]);
					TeleportToGloat();
					decisionTimer = TELEPORT_TIME;
					break;
				case AttackStateEnum.Gloating:
					Gloat();
					break;
				case AttackStateEnum.TeleportToAttack:
					TeleportToAttack();
					decisionTimer = TELEPORT_TIME;
					break;
			}
		}

		protected void TeleportToGloat()
		{
			Vector2 tiledSizeOffset = new Vector2(-0.5f, 1.0f);

			Vector2 attackLocator = SceneManager.Instance.CurrentScene.LocatorManager.GetPosition("loc_bf_shopkeep_attack");
			Vector2 gloatLocator = SceneManager.Instance.CurrentScene.LocatorManager.GetPosition("loc_bf_shopkeep_gloat");
			Teleport(gloatLocator);

			// Smoke appears at both locators, where the boss left and where it arrived.
			SceneManager.Instance.CurrentScene.EffectsManager.AddTeleportSmoke(attackLocator + tiledSizeOffset, Vector2.Zero, Units.MetersPerPixel);
			SceneManager.Instance.CurrentScene.EffectsManager.AddTeleportSmoke(gloatLocator + tiledSizeOffset, Vector2.Zero, Units.MetersPerPixel);
		}

		protected void TeleportToAttack()
		{
			Vector2 tiledSizeOffset = new Vector2(-0.5f, 1.0f);

			Vector2 attackLocator = SceneManager.Instance.CurrentScene.LocatorManager.GetPosition("loc_bf_shopkeep_attack");
			Vector2 gloatLocator = SceneManager.Instance.CurrentScene.LocatorManager.GetPosition("loc_bf_shopkeep_gloat");
			Teleport(attackLocator);

			SceneManager.Instance.CurrentScene.EffectsManager.AddTeleportSmoke(attackLocator + tiledSizeOffset, Vector2.Zero, Units.MetersPerPixel);
			SceneManager.Instance.CurrentScene.EffectsManager.AddTeleportSmoke(gloatLocator + tiledSizeOffset, Vector2.Zero, Units.MetersPerPixel);
		}

		protected void Gloat()
		{
			// Unlocks that stage's weapon pack and plays its gloat scene, passing the callback
			// that opens the boss store.
			switch (bossState)
			{
				case BossState.StageOne:
					DLCManager.Instance.UnlockPack("bossweapon1");
					SceneManager.Instance.CurrentScene.NISManager.Play("boss_fight_gloat_1", Scripts.LFOD.BossFight.OpenBossDLCStore);
					break;

				case BossState.StageTwo:
					DLCManager.Instance.UnlockPack("bossweapon2");
					SceneManager.Instance.CurrentScene.NISManager.Play("boss_fight_gloat_2", Scripts.LFOD.BossFight.OpenBossDLCStore);
					break;

				case BossState.StageThree:
					DLCManager.Instance.UnlockPack("bossweapon3");
					SceneManager.Instance.CurrentScene.NISManager.Play("boss_fight_gloat_3", Scripts.LFOD.BossFight.OpenBossDLCStore);
					break;
			}
		}

		public override void PostPhysicsUpdate(float dt)
		{
			// Pools are cleaned each frame after physics, before the base update.
			attackProps.CleanUp();
			bossCoins.CleanUp();
			hearts.CleanUp();

			base.PostPhysicsUpdate(dt);
		}
		
		public override void TakeDamage(int damageAmount, Vector2 direction)
		{
			base.TakeDamage(damageAmount, direction);

			// Only hits landed while gloating advance the fight: stage one to two and two to
			// three, each sending the boss back to the attack locator and playing a damage scene
			// with the RemovePlayerWeapons callback; a hit while gloating in stage three changes
			// nothing here.
			if (attackState == AttackStateEnum.Gloating)
			{
				switch (bossState)
				{
					case BossState.StageOne:
						EnterState(AttackStateEnum.TeleportToAttack);
						bossState = BossState.StageTwo;
						SceneManager.Instance.CurrentScene.NISManager.Play("boss_fight_damage_1", Scripts.LFOD.BossFight.RemovePlayerWeapons);
						break;

					case BossState.StageTwo:
						EnterState(AttackStateEnum.TeleportToAttack);
						bossState = BossState.StageThree;
						SceneManager.Instance.CurrentScene.NISManager.Play("boss_fight_damage_2", Scripts.LFOD.BossFight.RemovePlayerWeapons);
						break;
				}
			}
		}
	}
}
