/*
 * Mixes timed controller vibration requests into one pair of motor strengths per player. AddRumble
 * stores each request in a pooled record. Every Update ages the records by the frame time, sums
 * the motor values of those still running for each player, sends the totals to the gamepads and
 * then calls the pool's CleanUp. Initialize must run before AddRumble or Update, since it creates
 * the pool and the per-player totals. Nothing plays until RumbleEnabled is set true, and
 * PauseRumble silences all four pads until UnpauseRumble.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Core
{
	public class RumbleManager : Singleton<RumbleManager>, IGameComponent, IUpdateable
	{
		#region Events

		private EventHandler<EventArgs> enabledChanged;
		public event EventHandler<EventArgs> EnabledChanged
		{
			// Lock-free subscription: the handler is combined onto the last-read delegate and
			// stored only if the field is unchanged; otherwise the loop retries.
			add
			{
				EventHandler<EventArgs> observed = this.enabledChanged;
				EventHandler<EventArgs> expected;

				do
				{
					expected = observed;
					EventHandler<EventArgs> updated = (EventHandler<EventArgs>)Delegate.Combine(expected, value);
					observed = Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.enabledChanged, updated, expected);
				}
				while (observed != expected);
			}
			remove
			{
				EventHandler<EventArgs> observed = this.enabledChanged;
				EventHandler<EventArgs> expected;

				do
				{
					expected = observed;
					EventHandler<EventArgs> updated = (EventHandler<EventArgs>)Delegate.Remove(expected, value);
					observed = Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.enabledChanged, updated, expected);
				}
				while (observed != expected);
			}
		}

		private EventHandler<EventArgs> updateOrderChanged;
		public event EventHandler<EventArgs> UpdateOrderChanged
		{
			add
			{
				EventHandler<EventArgs> observed = this.updateOrderChanged;
				EventHandler<EventArgs> expected;

				do
				{
					expected = observed;
					EventHandler<EventArgs> updated = (EventHandler<EventArgs>)Delegate.Combine(expected, value);
					observed = Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.updateOrderChanged, updated, expected);
				}
				while (observed != expected);
			}
			remove
			{
				EventHandler<EventArgs> observed = this.updateOrderChanged;
				EventHandler<EventArgs> expected;

				do
				{
					expected = observed;
					EventHandler<EventArgs> updated = (EventHandler<EventArgs>)Delegate.Remove(expected, value);
					observed = Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.updateOrderChanged, updated, expected);
				}
				while (observed != expected);
			}
		}
		#endregion
		#region Nested Classes

		/// <summary>
		/// One vibration request, holding its two motor strengths for TotalDuration seconds, with
		/// CurrentDuration counting the seconds already played.
		/// </summary>
		protected class RumbleData {
            public float TotalDuration;
            public float CurrentDuration;
            public float LeftMotor;
            public float RightMotor;
            public PlayerIndex Index;
        }

        /// <summary>
        /// Per-player sum of every live request for the current frame.
        /// </summary>
        protected class AggregateRumbleData
        {
            public float LeftMotor;
            public float RightMotor;
            public PlayerIndex Index;
        }
		#endregion
		#region Fields

        protected Pool<RumbleData> rumbleData;
        /// <summary>
        /// Holds four entries in PlayerIndex order, so a PlayerIndex cast to int addresses that
        /// player's entry.
        /// </summary>
        protected List<AggregateRumbleData> aggregateRumbleData;

        /// <summary>
        /// Gets whether or not rumble is enabled.
        /// </summary>
        public bool RumbleEnabled { get; set; }

        /// <summary>
        /// Gets whether rumble is paused from being executed.
        /// </summary>
        protected bool paused;

		#endregion

        #region Properties

        protected bool enabled;
        public bool Enabled
        {
            get { return enabled; }

            set
            {
                if (this.enabled != value)
                {
                    this.enabled = value;

                    if (this.enabledChanged != null)
                    {
                        this.enabledChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        protected int updateOrder;
        public int UpdateOrder
        {
            get { return updateOrder; }

            set
            {
                if (this.updateOrder != value)
                {
                    this.updateOrder = value;

                    if (this.updateOrderChanged != null)
                    {
                        this.updateOrderChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        #endregion


        /// <summary>
        /// Returns true if rumble will possibly work.
        /// </summary>
        public virtual bool IsUsingGamepad()
        {
            // Always true here, so Update's gamepad check passes unless a subclass overrides this.
            return true;
        }

        public void Initialize()
        {
            rumbleData = new Pool<RumbleData>(
                50,
                delegate(RumbleData data)
                {
                    // A record counts as active while it still has time left.
                    return (data.CurrentDuration < data.TotalDuration);
                });

            // Entry i must belong to PlayerIndex i for the cast-based indexing in Update.
            aggregateRumbleData = new List<AggregateRumbleData>
            {
                new AggregateRumbleData() { Index = PlayerIndex.One },
                new AggregateRumbleData() { Index = PlayerIndex.Two },
                new AggregateRumbleData() { Index = PlayerIndex.Three },
                new AggregateRumbleData() { Index = PlayerIndex.Four }
            };

            Enabled = true;
        }

        /// <summary>
        /// Add a new rumble with the given parameters.
        /// </summary>
        public void AddRumble(PlayerIndex playerIndex, float leftMotor, float rightMotor, float duration)
        {
            RumbleData data = rumbleData.New();
            data.CurrentDuration = 0;
            // A duration of 0 or less never vibrates, because Update's first check,
            // CurrentDuration < TotalDuration, already fails. Requests added while paused are
            // stored and begin aging once unpaused.
            data.TotalDuration = duration;
            data.Index = playerIndex;
            data.LeftMotor = leftMotor;
            data.RightMotor = rightMotor;
        }

        /// <summary>
        /// Stop rumbling for any duration, and discard all future rumble events
        /// until it is unpaused
        /// </summary>
        public void PauseRumble()
        {
            // While paused is set, Update skips all work, so stored requests neither age nor play.
            paused = true;

            for (int i = 0; i < aggregateRumbleData.Count; i++)
            {
                // Motors are zeroed directly because Update sends no new values while paused.
                GamePad.SetVibration(aggregateRumbleData[i].Index, 0, 0);
            }
        }

        /// <summary>
        /// Unpause rumble functionality, allowing future rumble events to occur.
        /// </summary>
        public void UnpauseRumble()
        {
            paused = false;
        }

        /// <summary>
        /// Clear all rumbling.
        /// </summary>
        public void ClearAllRumbling()
        {
            for (int i = 0; i < aggregateRumbleData.Count; i++)
            {
                aggregateRumbleData[i].LeftMotor = 0.0f;
                aggregateRumbleData[i].RightMotor = 0.0f;
            }


            for (int i = 0; i < aggregateRumbleData.Count; i++)
            {
                GamePad.SetVibration(aggregateRumbleData[i].Index, 0, 0);
            }

            // Giving each record CurrentDuration equal to TotalDuration makes it inactive under
            // the pool predicate, so Update skips it and its next CleanUp sees it as finished.
            for (int i = 0; i < rumbleData.ValidCount; i++)
            {
                // Just zero out the durations so the CleanUp routine will kill it
                rumbleData[i].CurrentDuration = rumbleData[i].TotalDuration;
            }
        }

        /// <summary>
        /// Update the aggregate rumble data, clean up any spent rumble events,
        /// and set the new rumble values for the given frame.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            bool usingGamepad = IsUsingGamepad();
            // RumbleEnabled starts false, so this whole block is skipped until a caller turns it
            // on.
            if (!paused && RumbleEnabled)
            {
                if (usingGamepad)
                {
                    float deltaSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

                    // Zero out the past frame's data
                    for (int i = 0; i < aggregateRumbleData.Count; i++)
                    {
                        // Totals are rebuilt each frame, so a player with no live requests is sent
                        // 0, 0.
                        aggregateRumbleData[i].LeftMotor = 0f;
                        aggregateRumbleData[i].RightMotor = 0f;
                    }

                    // Add up all the aggregate rumble data for the given index
                    for (int i = 0; i < rumbleData.ValidCount; i++)
                    {
                        if (rumbleData[i].CurrentDuration < rumbleData[i].TotalDuration)
                        {
                            // Example: with TotalDuration 0.1 and 0.05 s frames, the first frame
                            // leaves 0.05 and the request contributes. The second frame reaches
                            // 0.1, fails the next check and contributes nothing.
                            rumbleData[i].CurrentDuration += deltaSeconds;

                            if (rumbleData[i].CurrentDuration < rumbleData[i].TotalDuration)
                            {
                                // Overlapping requests add up: two live requests for
                                // PlayerIndex.One with LeftMotor 0.3 and 0.5 give a left total of
                                // 0.8.
                                aggregateRumbleData[(int)rumbleData[i].Index].LeftMotor += rumbleData[i].LeftMotor;
                                aggregateRumbleData[(int)rumbleData[i].Index].RightMotor += rumbleData[i].RightMotor;
                            }
                        }
                    }

                    for (int i = 0; i < aggregateRumbleData.Count; i++)
                    {
                        // Every pad is sent a value each frame, including zero, so finished
                        // requests stop vibrating on the next Update.
                        GamePad.SetVibration(aggregateRumbleData[i].Index, aggregateRumbleData[i].LeftMotor, aggregateRumbleData[i].RightMotor);
                    }

                    // Take out all the stale rumble data
                    rumbleData.CleanUp();
                }
            }
        }

    }
}
