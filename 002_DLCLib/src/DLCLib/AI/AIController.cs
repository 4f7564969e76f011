namespace DLCLib.AI
{
	/// <summary>
	/// Runs a mob's behavior; the mob asks it once per update for the action to take.
	/// </summary>
	public class AIController
	{
		protected MobBehavior behavior;

		public AIController(MobBehavior behavior)
		{
			this.behavior = behavior;
		}

		public MobAction Update(float dt)
		{
			return behavior.Think(dt);
		}
	}
}
