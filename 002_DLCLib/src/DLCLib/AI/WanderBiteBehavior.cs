/*
 * Drives a mob that wanders toward the player, pauses, and bites when the player comes near. Think
 * runs once per frame: it counts decisionTimer down, lets CheckAttack switch into an attack when
 * the player is in range, and when the timer runs out ChangeDirection moves the state on (walking
 * to Idle, Idle to walking toward the player, attacking to Idle). The state is then mapped to a
 * MobAction, and Idle and TelegraphingAttack map to None. Nothing happens while another screen
 * covers gameplay.
 */
using DLCLib.Physics;
using Microsoft.Xna.Framework;

namespace DLCLib.AI
{
	public class WanderBiteBehavior : MobBehavior
	{
		protected enum StateEnum
		{
			GoingLeft,
			GoingRight,
			Idle,
			TelegraphingAttack,
			AttackingRight,
			AttackingLeft
		}

		/// <summary>
		/// One generator shared by all instances of this behavior.
		/// </summary>
		protected static System.Random Rand = new System.Random();
		protected float decisionTimer;
		protected StateEnum state;

		public float MinWanderTime { get; set; }
		public float MaxWanderTime { get; set; }
		public float MinDelayTime { get; set; }
		public float MaxDelayTime { get; set; }
		public float AttackDistance { get; set; }

		public WanderBiteBehavior(Character.Mob mob) : base(mob) 
		{
			// IsPlayerClose compares this against a squared distance, so it holds the range
			// already squared; 1 * 1 is a range of one unit.
			this.AttackDistance = 1f * 1f;
		}

		public override MobAction Think(float dt)
		{
			if (DLCScreenManager.Instance.IsGameplayScreenOnTop())
			{
				decisionTimer -= dt;

				// Runs before the timer check so that a newly started attack has already refilled
				// decisionTimer when the timer is tested.
				CheckAttack();

				if (decisionTimer <= 0)
				{
					ChangeDirection();
				}

				switch (state)
				{
					case StateEnum.GoingLeft:
						return MobAction.MoveLeft;

					case StateEnum.GoingRight:
						return MobAction.MoveRight;

					case StateEnum.AttackingLeft:
						return MobAction.AttackLeft;

					case StateEnum.AttackingRight:
						return MobAction.AttackRight;
				}
			}

			return MobAction.None;
		}

		private void CheckAttack()
		{
			switch (state)
			{
				// The check is skipped during an attack, so the attack action repeats every frame
				// until the delay runs out.
				case StateEnum.TelegraphingAttack:
				case StateEnum.AttackingRight:
				case StateEnum.AttackingLeft:
					// Currently performing an attack, no need to check to attack.
					break;
				default:
					if (IsPlayerClose())
					{
						if (SceneManager.Instance.CurrentScene.Player.Position.X > mob.GetPhysicsObject().Position.X)
						{
							state = StateEnum.AttackingRight;
						}
						else
						{
							state = StateEnum.AttackingLeft;
						}

						// Example: MinDelayTime 1 and MaxDelayTime 3 with NextDouble 0.5 give 1 +
						// 0.5 * 2 = 2 seconds of attacking.
						decisionTimer = MinDelayTime + (float)(Rand.NextDouble() * (MaxDelayTime - MinDelayTime));
					}
					break;
			}
		}

		private bool IsPlayerClose()
		{
			Player player = SceneManager.Instance.CurrentScene.Player;

			if ((player.Position - mob.GetPhysicsObject().Position).LengthSquared() < AttackDistance)
			{
				return true;
			}

			return false;
		}

		private void ChangeDirection()
		{
			switch (state)
			{
				case StateEnum.GoingLeft:
					decisionTimer = MinDelayTime + (float)(Rand.NextDouble() * (MaxDelayTime - MinDelayTime));
					state = StateEnum.Idle;
					break;

				case StateEnum.GoingRight:
					decisionTimer = MinDelayTime + (float)(Rand.NextDouble() * (MaxDelayTime - MinDelayTime));
					state = StateEnum.Idle;
					break;

				case StateEnum.Idle:
					// Walking lasts a random wander time and heads toward the player's side; an
					// equal X goes left.
					decisionTimer = MinWanderTime + (float)(Rand.NextDouble() * (MaxWanderTime - MinWanderTime));
					if (SceneManager.Instance.CurrentScene.Player.Position.X > mob.GetPhysicsObject().Position.X) 
					{
						state = StateEnum.GoingRight;
					}
					else
					{
						state = StateEnum.GoingLeft;
					}
					break;

				case StateEnum.AttackingLeft:
				case StateEnum.AttackingRight:
				case StateEnum.TelegraphingAttack:
					decisionTimer = MinDelayTime + (float)(Rand.NextDouble() * (MaxDelayTime - MinDelayTime));
					state = StateEnum.Idle;
					break;
			}
		}
	}
}
