/*
 * Holds user bindings and a timer flag; each new instance takes default bindings from the input
 * manager and keeps the timer off.
 */
using Core;
using Microsoft.Xna.Framework.Input;
using Core.Input;
using DLCLib.Input;

namespace DLCLib.Save
{
    public class DLCUserSettings
    {
        public SerializableDictionary<InputAction, Binding> Bindings { get; set; }
        public bool ShowTimer { get; set; }

        public DLCUserSettings()
        {
            Bindings = DLCInputManager.Instance.CreateDefaultBindings();
            ShowTimer = false;
        }
    }
}
