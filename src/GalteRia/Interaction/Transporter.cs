/*
 * Empty component that marks a collider's object as a surface for IsTransportable to follow.
 */
using UnityEngine;
namespace GalteRia.Interaction
{
    public class Transporter : MonoBehaviour
    {
    }
}
