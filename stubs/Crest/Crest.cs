// Stand-in for the Crest ocean library (see README.md): the members the scripts set, kept so that
// they can be read back. Nothing renders an ocean here.
using UnityEngine;

namespace Crest
{
    public class OceanRenderer : MonoBehaviour
    {
        public Transform Viewpoint { get; set; }
    }

    public class ShapeGerstnerBatched : MonoBehaviour
    {
        public float _weight = 1f;
    }

    public class SamplingData
    {
    }
}
