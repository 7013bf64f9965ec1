/*
 * Carries a trigger's event name, source interactive and scalar or vector value.
 */
using UnityEngine;

namespace GalteRia.Interaction
{
    public class TriggerEventArgs : System.EventArgs
    {
        public IInteractive Interactive;
        public string EventName;
        public ValueType ValueType;
        public float Value;
        public Vector3 ValueVector3;
    }
}
