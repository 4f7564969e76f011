using System;
using AwardmentDataTypes;

namespace Awardments
{
    /// <summary>
    /// An awardment and its state. One with no locked description stays hidden until awarded.
    /// </summary>
    public class Awardment
    {
        public AwardmentData Data { get; protected set; }
        public AwardmentState State { get; protected set; }

        public Awardment(AwardmentData data)
        {
            Data = data;
            Reset();
        }

        /// <summary>
        /// Returns true only when the awardment was not awarded before.
        /// </summary>
        public bool Award()
        {
            if (State == AwardmentState.Awarded)
            {
                return false;
            }
            State = AwardmentState.Awarded;
            return true;
        }

        public void Reset()
        {
            State = String.IsNullOrEmpty(Data.LockedDescription) ? AwardmentState.Hidden : AwardmentState.Locked;
        }
    }
}
