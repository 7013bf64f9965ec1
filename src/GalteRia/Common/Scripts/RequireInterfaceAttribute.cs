/*
 * A Unity PropertyAttribute that only stores the Type passed to its constructor in requiredType.
 */
using System;
using UnityEngine;

namespace GalteRia.Common.Scripts
{
    public class RequireInterfaceAttribute : PropertyAttribute
    {
        public Type requiredType { get; private set; }
        
        public RequireInterfaceAttribute(Type type)
        {
            this.requiredType = type;
        }
    }
}
