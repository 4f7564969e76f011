/*
 * Mob behavior that alternates between a timed walk in a random direction and a timed idle. A
 * single countdown decides when to switch states. The timer runs only while the gameplay screen is
 * on top.
 */
namespace DLCLib.AI
{
	/// <summary>
	/// Mob that walks one way for a random wander time, then idles for a random delay, then picks a
	/// new direction at random.
	/// </summary>
	public class WanderBehavior : MobBehavior
	{
		protected enum StateEnum
		{
			GoingLeft,
			GoingRight,
			Idle
		}

		/// <summary>
		/// Static, so every wandering mob draws from the same generator.
		/// </summary>
		protected static System.Random Rand = new System.Random();
		/// <summary>
		/// Counts down seconds until the next switch. It starts at 0, so the first active Think
		/// changes the state from Idle to walking.
		/// </summary>
		protected float decisionTimer;
		protected StateEnum state;

		public float MinWanderTime { get; set; }
		public float MaxWanderTime { get; set; }
		public float MinDelayTime { get; set; }
		public float MaxDelayTime { get; set; }

		public WanderBehavior(Character.Mob mob) : base(mob)
		{
			state = StateEnum.Idle;
		}

		public override MobAction Think(float dt)
		{
			// While another screen is on top, the timer holds its value and the mob does nothing.
			if (DLCScreenManager.Instance.IsGameplayScreenOnTop())
			{
				decisionTimer -= dt;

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
				}
			}

			return MobAction.None;
		}

		private void ChangeDirection()
		{
			if (state == StateEnum.Idle)
			{
				// With MinWanderTime 0.75, MaxWanderTime 2 and a draw of 0.5, the walk lasts 0.75
				// + 0.5 × 1.25 = 1.375 seconds.
				decisionTimer = MinWanderTime + (float)(Rand.NextDouble() * (MaxWanderTime - MinWanderTime));
				state = Rand.NextDouble() < 0.5 ? StateEnum.GoingLeft : StateEnum.GoingRight;
			}
			else
			{
				decisionTimer = MinDelayTime + (float)(Rand.NextDouble() * (MaxDelayTime - MinDelayTime));
				state = StateEnum.Idle;
			}
		}
	}
}
