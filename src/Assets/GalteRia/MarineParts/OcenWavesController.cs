/*
 * Every frame copies the provider's normalized value into the batched Gerstner shape's weight, so
 * that value scales the wave shape.
 */
using Crest;
using GalteRia.Common.Scripts;
using GalteRia.Interaction;
using UnityEngine;

namespace Assets.GalteRia.MarineParts
{
    public class OcenWavesController : MonoBehaviour
    {
        [SerializeField]
        [RequireInterface(typeof(INormalizedValueProvider))]
        private Object waveControl;
        public ShapeGerstnerBatched ShapeGerstnerBatched;
        /// <summary>
        /// The as cast gives null for an assigned object lacking the interface.
        /// </summary>
        public INormalizedValueProvider WaveControl { get => waveControl as INormalizedValueProvider; }

        private void Update()
        {
            ShapeGerstnerBatched._weight = WaveControl.NormalizedValue;
        }
    }
}
