namespace Crest
{
    /// <summary>
    /// Interface to provide GPU readback settings to LodData, to assist with detecting whether data readback is unavailable (at that coordinate).
    /// </summary>
    public interface IReadbackSettingsProvider
    {
        /// <summary>
        /// Both sizes are out parameters, so every implementation must assign both before
        /// returning.
        /// </summary>
        void GetMinMaxGridSizes(out float minGridSize, out float maxGridSize);
    }
}
