/*
 * Holds one blueprint gift offer: plane id, blueprint amount, cost, status and its position in the
 * gift list. All values are set through Refresh, which the constructor also calls, so
 * BlueprintGiftProfile can keep one instance per position and update it in place on each load.
 */
using UnityEngine;

namespace Dravinix
{
    public class BlueprintGift
    {
        public BlueprintGift(string planeId, int blueprintAmount, ResCost cost, BlueprintGiftStatus status,int index) 
        {
            Refresh(planeId, blueprintAmount, cost, status,index);
        }

        public void Refresh(string planeId, int blueprintAmount, ResCost cost, BlueprintGiftStatus status,int index) {
            Index           = index;
            PlaneId         = planeId;
            BlueprintAmount = blueprintAmount;
            Cost            = cost;
            Status          = status;
        }

        public string PlaneId {
            get;
            private set;
        }
        
        public int BlueprintAmount {
            get;
            private set;
        }
        
        public ResCost Cost {
            get;
            private set;
        }
        
        //0,未购买，1,已购买
        public BlueprintGiftStatus Status {
            get;
            private set;
        }

        /// <summary>
        /// Position in the save's "bpGift" list, matched against purchased indices by the profile.
        /// </summary>
        public int Index {
            get;
            private set;
        }
    }
}
