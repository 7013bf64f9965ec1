using UnityEngine;
namespace GalteRia.Interaction
{
    [System.Serializable]
    public class RotateableTriggerMarker : TriggerMarker
    {
        float previousValue;
        public float Value;
        public string Low2HighEventName;
        public string High2LowEventName;

        public void CheckRaiseEvent(float currentValue)
        {
            // Unchanged values never fire; if a value lands exactly on Value and stays, only the
            // step that reached it fires.
            if (currentValue - previousValue != 0)
            {
                // Landing exactly on Value fires Low2High here and High2Low again when the value
                // later moves back down past it.
                if (previousValue <= Value && Value <= currentValue)
                {
                    triggerValue = Value;
                    RaiseTriggered(Low2HighEventName);
                }

                if (currentValue <= Value && Value <= previousValue)
                {
                    triggerValue = Value;
                    RaiseTriggered(High2LowEventName);
                }
            }
            previousValue = currentValue;
        }
    }

}
