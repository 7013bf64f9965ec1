/*
 * Declares an event, carrying TriggerEventArgs, for triggered trigger markers.
 */
using System;

namespace GalteRia.Interaction
{
	public interface ITriggerEventProvider
    {
		event EventHandler<TriggerEventArgs> TriggerMarkerTriggered;
    }
}
