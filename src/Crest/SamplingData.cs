using UnityEngine;

namespace Crest
{
    /// <summary>
    /// Returned by CheckAvailability to say whether data at a position can be sampled, or why it
    /// cannot.
    /// </summary>
    public enum AvailabilityResult
    {
        /// <summary>
        /// The one result that names no reason for sampling to fail.
        /// </summary>
        DataAvailable,
        /// <summary>
        /// No data has been prepared yet, so the same query may succeed later.
        /// </summary>
        NotInitialisedYet,
        /// <summary>
        /// Data exists, but it does not cover the queried position.
        /// </summary>
        NoDataAtThisPosition,
        /// <summary>
        /// No LOD is large enough for the wavelengths to be filtered out. GetSamplingData picks
        /// LODs from the sampled area and minimum spatial length, so a different request may change
        /// this.
        /// </summary>
        NoLODsBigEnoughToFilterOutWavelengths,
        ValidationFailed,
    }

    /// <summary>
    /// Query interface for wave shape and flow at specific locations
    /// </summary>
    public interface ICollProvider
    {
        /// <summary>
        /// Request various simulation data for subsequent sampling calls. Each sampling method may require a different LOD to provide
        /// results, so this method determines all necessary LODs and returns as an aggregated bundle of LOD data access in SamplingData object.
        ///
        /// Provide a non 0 minSpatialLength to ensure heights and all required data (e.g. shadows) will be available. Looking for Vector3.zero data
        /// won't guarantee that Boat Alignment is provided, for example. Boat alignment requires additional data to exist left / right / fwd / back.
        ///
        /// The size of the sampled area can affect which LOD is used to sample it and thus the result, so this should be taken into account when samping.
        /// One usage for this information is to do a first rough sample at incoming position, and then apply this displacement to the query point and re-query to
        /// get a more accurate result. If the displacement is large and/or the wave content is choppy this could help.
        ///
        /// Dynamic wave simulation can be queried if data has been provided to both the Collision and Visual representations via LodDataMgrDynWaves.SetCollisionSource
        ///
        /// This method does not stall the GPU.
        /// </summary>
        bool GetSamplingData(ref Rect i_displacedSamplingArea, float i_minSpatialLength, SamplingData o_samplingData);

        /// <summary>
        /// Counterpart of GetSamplingData. Pass back the SamplingData that call filled once the
        /// samples taken with it are done.
        /// </summary>
        void ReturnSamplingData(SamplingData i_data);

        /// <summary>
        /// Find the displacement vector (horizontal and vertical movement) at a displaced sample point. This works well on 'relaxed' areas of water, but on steep parts of waves with a choppiness
        /// applied this function may give poor results due to the horizontal displacement. In this case, use SampleHeight().
        /// </summary>
        /// <param name="i_worldPos">World position sample location</param>
        /// <param name="i_samplingData">Sampling data handle, acquired through GetSamplingData()</param>
        /// <param name="o_displacement">Water displacement at the sample location</param>
        /// <returns>False if sampling geometry did not fit in sample data area.</returns>
        bool SampleDisplacement(ref Vector3 i_worldPos, SamplingData i_samplingData, out Vector3 o_displacement);

        /// <summary>
        /// Find the horizontal displacement, and displacement velocity
        /// </summary>
        void SampleDisplacementVel(ref Vector3 i_worldPos, SamplingData i_samplingData, out Vector3 o_displacement, out bool o_displacementValid, out Vector3 o_displacementVel, out bool o_velValid);

        /// <summary>
        /// Find the water height at the given location. The location should be the 'undisplaced' position -
        /// the non-displaced position of the represented geometry.
        /// </summary>
        /// <param name="i_worldPos">World position sample location</param>
        /// <param name="i_samplingData">Sampling data handle, acquired through GetSamplingData()</param>
        /// <param name="o_height">The water height at the sample location, plus the displacement height (o_displacement.y).</param>
        /// <returns>False if sampling geometry did not fit in sample data area.</returns>
        bool SampleHeight(ref Vector3 i_worldPos, SamplingData i_samplingData, out float o_height);

        /// <summary>
        /// Find the surface normal. The location should be the 'undisplaced' position - the non-displaced position of the represented geometry.
        /// </summary>
        /// <param name="i_undisplacedWorldPos">World position sample location (before displacement!)</param>
        /// <param name="i_samplingData">Sampling data handle, acquired through GetSamplingData()</param>
        /// <param name="o_normal">Water normal at sample location</param>
        /// <returns>False if sampling geometry did not fit in sample data area.</returns>
        bool SampleNormal(ref Vector3 i_undisplacedWorldPos, SamplingData i_samplingData, out Vector3 o_normal);

        /// <summary>
        /// Turns a displaced world position into the undisplaced position that SampleHeight and
        /// SampleNormal take as input. As with them, false means no result could be produced for
        /// that position.
        /// </summary>
        bool ComputeUndisplacedPosition(ref Vector3 i_worldPos, SamplingData i_samplingData, out Vector3 undisplacedWorldPos);

        /// <summary>
        /// Queries data parameters returned by GetSamplingData() to check whether it will provide valid results.
        /// </summary>
        /// <param name="i_worldPos">The world position to categorically verify sample data is available for.</param>
        /// <param name="i_samplingData">Sampling data handle, acquired through GetSamplingData()</param>
        AvailabilityResult CheckAvailability(ref Vector3 i_worldPos, SamplingData i_samplingData);
    }

    /// <summary>
    /// User should make gameobjects implement this when they need to move with the floating origin
    /// </summary>
    public interface IFloatingOrigin
    {
        /// <summary>
        /// Will be called before regular Update() on gameobjects which are implementing this interface
        /// </summary>
        void SetOrigin(Vector3 newOrigin);
    }
}
