/*
 * Runs NISScript sequences loaded from the campaign's data/nis folder and reports whether one
 * currently has control. LoadContent must run first, because it builds the name-to-script table
 * from the campaign manifest. Play starts a script by name with a completion callback. Update
 * advances the shared timers and interpolators every frame, and the active script only while
 * playing. Complete is reached through NISComplete or a missing name; it stops the script, runs
 * the callback and resets the scene camera.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Core;
using DLCDataTypes;
using System.IO;

namespace DLCLib.NIS
{
    public class NISManager
    {
        protected enum NISStateEnum
        {
            Stopped,
            Playing,
        };

        public TimerCollection Timers
        {
            get
            {
                return timers;
            }
        }

        public InterpolatorCollection Interpolators
        {
            get
            {
                return interpolators;
            }
        }

        public bool HasControl
        {
            get
            {
                return state == NISStateEnum.Playing;
            }
        }

        public bool ShowCoinDisplay
        {
            get
            {
                if (currentNIS != null)
                {
                    return currentNIS.ShowCoinDisplay;
                }
                return false;
            }
        }

        public bool OverrideAudioPack
        {
            get
            {
                return currentNIS != null && currentNIS.OverrideAudioPack;
            }
        }

        protected Dictionary<string, NISScript> scripts;
        protected TimerCollection timers;
        protected InterpolatorCollection interpolators;
        protected NISStateEnum state;

        protected NISScript currentNIS;
        protected Action onCompleteAction;

        public NISManager()
        {
            timers = new TimerCollection();
            interpolators = new InterpolatorCollection();
            state = NISStateEnum.Stopped;
        }

        public void LoadContent()
        {
            scripts = new Dictionary<string, NISScript>();

            List<string> assetsList = ContentUtils.LoadContentManifest(DLCContentManager.Instance.CampaignContentManager, "manifest");
            string nisDirectory = System.IO.Path.Combine("data", "nis");
            // Only entries whose directory is exactly data/nis, built with the platform separator,
            // are taken. The ordinal Equals skips deeper subfolders and paths with different
            // casing.
            var scriptFiles = assetsList.Where((file) =>
            {
                return Path.GetDirectoryName(file).Equals(nisDirectory);
            });

            foreach (var scriptPath in scriptFiles)
            {
                var nisScript = DLCContentManager.Instance.Load<NISScriptData>(scriptPath);
                var script = new NISScript(nisScript);
                // Scripts are keyed by the Name stored in their data, not by file path. Two files
                // with the same Name make Dictionary.Add throw.
                scripts.Add(nisScript.Name, script);
            }
        }

        public void Play(string name, Action onComplete)
        {
            NISScript nis;
            scripts.TryGetValue(name, out nis);
            // The callback is stored before the null check, so the missing-script branch still
            // invokes it through Complete.
            onCompleteAction = onComplete;
            if (nis != null)
            {
                state = NISStateEnum.Playing;
                currentNIS = nis;
                currentNIS.StartScript(SceneManager.Instance.CurrentScene);
            }
            else
            {
                // An unknown name is logged and completes at once, instead of throwing.
                Console.WriteLine("Could not find script: "+name);
                Complete();
            }
        }

        public void Update(float dt)
        {
            // Timers and interpolators advance whether or not a script is playing; only the
            // script's own Update depends on state.
            timers.Update(dt);
            interpolators.Update(dt);

            if (state == NISStateEnum.Playing)
            {
                currentNIS.Update(dt);
            }
        }

        public void NISComplete()
        {
            Complete();
        }

        protected void Complete()
        {
            state = NISStateEnum.Stopped;
            currentNIS = null;
            // State and currentNIS are cleared before the callback runs, so HasControl is already
            // false inside it. onCompleteAction itself is never cleared, and the camera reset runs
            // after the callback returns.
            if (onCompleteAction != null)
            {
                onCompleteAction.Invoke();
            }
            Core.Singleton<SceneManager>.Instance.CurrentScene.ResetCamera();
        }
    }
}
