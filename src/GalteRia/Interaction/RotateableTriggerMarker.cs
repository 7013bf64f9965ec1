using UnityEngine;
namespace GalteRia.Interaction
{
    [System.Serializable]
    public class RotateableTriggerMarker : TriggerMarker
    {
        float previousValue;
        // 1 after Low2High, -1 after High2Low: a value that stopped on Value and moves on the same
        // way has already fired.
        int lastDirection;
        public float Value;
        public string Low2HighEventName;
        public string High2LowEventName;

        public void CheckRaiseEvent(float currentValue)
        {
            // Unchanged values never fire; if a value lands exactly on Value and stays, only the
            // step that reached it fires, and so it does if the value then moves on the same way.
            if (currentValue - previousValue != 0)
            {
                // Landing exactly on Value fires Low2High here and High2Low again when the value
                // later moves back down past it.
                if (previousValue <= Value && Value <= currentValue && !(previousValue == Value && lastDirection > 0))
                {
                    triggerValue = Value;
                    lastDirection = 1;
                    RaiseTriggered(Low2HighEventName);
                }

                if (currentValue <= Value && Value <= previousValue && !(previousValue == Value && lastDirection < 0))
                {
                    triggerValue = Value;
                    lastDirection = -1;
                    RaiseTriggered(High2LowEventName);
                }
            }
            previousValue = currentValue;
        }
    }

}
