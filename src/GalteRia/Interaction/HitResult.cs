/*
 * Holds an arc's landing point and struck collider; HasHit is true exactly while HitObject is not
 * null.
 */
using UnityEngine;

namespace GalteRia.Interaction
{
    public class HitResult
    {
        public Vector3 HitPosition;
        public Collider HitObject;
        public bool HasHit
        {
            get
            {
                return HitObject != null;
            }
        }
    }

}
