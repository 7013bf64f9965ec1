using UnityEngine;

namespace GalteRia.Common.Scripts
{
    /// <summary>
    /// Re-sends every aggregator broadcast as SendMessage on this GameObject; objects without a
    /// matching method ignore it.
    /// </summary>
    public class EventAggregatorClient : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {
            EventAggregator.GenericCall += OnGenericCall;
        }

        // A destroyed client leaves the static event, so later broadcasts no longer reach it.
        void OnDestroy()
        {
            EventAggregator.GenericCall -= OnGenericCall;
        }
        private void OnGenericCall(string methodName, object arg)
        {
            SendMessage(methodName, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
