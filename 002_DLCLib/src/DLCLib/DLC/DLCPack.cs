/*
 * Tracks a pack's state through Locked, Visible and Purchased: the data constructor starts it
 * Locked, Unlock moves Locked to Visible, Purchase moves Visible to Purchased and runs the named
 * purchase event, and Reset sends any state back to Locked.
 */
using System;
using System.Reflection;

namespace DLCLib.DLC
{
    public class DLCPack
    {
        public DLCDataTypes.DLCPackData Data { get; protected set; }

        public DLCPackStateEnum State { get; protected set; }

        public DLCPack()
        {
        }

        public DLCPack(DLCDataTypes.DLCPackData data)
        {
            State = DLCPackStateEnum.Locked;
            Data = data;
        }

        internal void Purchase()
        {
            if (State == DLCPackStateEnum.Visible)
            {
                State = DLCPackStateEnum.Purchased;
                // State is already Purchased before the event runs, so an exception thrown by the
                // event leaves the pack marked as bought.
                if (Data.PurchaseEvent != null && !Data.PurchaseEvent.Equals(string.Empty))
                {
                    // Reflection calls the DLCPurchaseEventUtil method whose name is the
                    // PurchaseEvent string, with no target object and no arguments; a name with no
                    // matching method makes InvokeMember throw.
                    typeof(DLCPurchaseEventUtil).InvokeMember(Data.PurchaseEvent, BindingFlags.InvokeMethod, null, null, new object[0]);
                }
            }
        }

        internal void Unlock()
        {
            if (State == DLCPackStateEnum.Locked)
            {
                State = DLCPackStateEnum.Visible;
            }
        }

        internal void Reset()
        {
            State = DLCPackStateEnum.Locked;
        }
    }
}
