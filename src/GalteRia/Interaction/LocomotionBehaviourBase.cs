/*
 * Base for locomotion components. Initialize must be called before use: it creates the debug
 * helper, stores the controller and device, and then calls Init so that overrides can already use
 * both fields.
 */
using UnityEngine;
using GalteRia.Common.Scripts;
namespace GalteRia.Interaction
{
    public abstract class LocomotionBehaviourBase : MonoBehaviour
    {

        protected DeBug debug;
        public bool ShowDebug;

        protected LocomotionController locomotionController;
        protected IInteractionDevice interactionDevice;


        public void Initialize(LocomotionController locomotionController, IInteractionDevice interactionDevice)
        {
            this.debug = new DeBug(ShowDebug);

            this.locomotionController = locomotionController;
            this.interactionDevice = interactionDevice;
            Init();
        }

        protected virtual void Init() { }
    }
}
