/*
 * Lists the modes an interaction controller can be in, starting with Idle.
 */
namespace GalteRia.Interaction
{
    public enum InteractionControllerState 
    {
        Idle,
        Editor,
        Locomotion,
        Interaction
    }
}
