/*
 * Static broadcast hub: SendMsg passes a method name and an optional argument, null when omitted,
 * to every handler subscribed to GenericCall.
 */
using System;
using UnityEngine;

namespace GalteRia.Common.Scripts
{
    public class EventAggregator
    {
        public static Action<string, object> GenericCall;

        public static void SendMsg(string methodName)
        {
            OnGenericCall(methodName, null);
        }

        public static void SendMsg(string methodName, object arg)
        {
            OnGenericCall(methodName, arg);
        }

        private static void OnGenericCall(string methodName, object arg)
        {
            // Reading the field once means a GenericCall that becomes null between the check and
            // the call cannot cause a null invocation.
            var call = GenericCall;
            if (call != null)
                call(methodName, arg);
        }
    }
}
