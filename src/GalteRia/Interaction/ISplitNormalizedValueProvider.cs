/*
 * Exposes a single read-only float described as a split normalized value.
 */
namespace GalteRia.Interaction
{
	public interface ISplitNormalizedValueProvider
    {
		float SplitNormalizedValue { get; }
    }
}
