/*
 * Static hooks for a scripted encounter in the current scene. Spawning records the triggered event
 * and turns on the zombie sheep spawners, and ending turns them off. The defeat step grants an
 * awardment, records completion, then plays the "fake_ending" NIS with
 * FakeEnding.OnFakeEndingComplete as its callback.
 */
using DLCLib.Scripts.LFOD;

namespace DLCLib.Scripts.LFOD
{
    public class ShepherdEncounter
    {
        /// <summary>
        /// Keys recorded on the current scene through AddEvent below.
        /// </summary>
        public static string SHEPHERD_ENCOUNTER_COMPLETE_STR = "shepherd_complete";
        public static string SHEPHERD_ENCOUNTER_TRIGGERED_STR = "shepherd_triggered";

        public static void SpawnZombieSheep()
        {
            Core.Singleton<SceneManager>.Instance.CurrentScene.AddEvent(ShepherdEncounter.SHEPHERD_ENCOUNTER_TRIGGERED_STR);
            Core.Singleton<SceneManager>.Instance.CurrentScene.ActivateZombieSheepSpawners();
        }

        public static void EndSpawnZombieSheep()
        {
            Core.Singleton<SceneManager>.Instance.CurrentScene.DeactivateZombieSheepSpawners(true);
        }

        public static void AfterShepherdDefeat()
        {
            Awardments.AwardmentUtil.AwardFavoriteAwardment();

            Core.Singleton<SceneManager>.Instance.CurrentScene.AddEvent(ShepherdEncounter.SHEPHERD_ENCOUNTER_COMPLETE_STR);
            Core.Singleton<SceneManager>.Instance.CurrentScene.NISManager.Play("fake_ending", FakeEnding.OnFakeEndingComplete);
        }
    }
}
