/*
 * Base for markers that announce a named trigger. RaiseTriggered packs Interactive and the
 * protected values derived classes set into TriggerEventArgs, invokes Triggered, and forwards the
 * same arguments through EventAggregator under the event name.
 */
using System;
using GalteRia.Common.Scripts;
using UnityEngine;

namespace GalteRia.Interaction
{
    public abstract class TriggerMarker
    {
        public string Name;
        public IInteractive Interactive { get; set; }

        protected float triggerValue;
        protected Vector3 triggerValueVector3;
        public event EventHandler<TriggerEventArgs> Triggered;


        public virtual void RaiseTriggered(string eventname)
        {
            Debug.Log("RaiseTriggered eventname " + eventname);
            TriggerEventArgs e = new TriggerEventArgs
            {
                EventName = eventname,
                Interactive = Interactive,
                Value = triggerValue,
                ValueVector3 = triggerValueVector3
            };

            // Local subscribers always get the event, including when eventname is null or empty.
            Triggered?.Invoke(this, e);

            // Only non-empty names reach EventAggregator, keyed by that name.
            if (!string.IsNullOrEmpty(eventname))
            {
                EventAggregator.SendMsg(eventname, e);
            }
        }
    }
}
