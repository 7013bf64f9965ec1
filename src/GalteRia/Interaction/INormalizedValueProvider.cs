/*
 * Exposes a single read-only float described as a normalized value.
 */
namespace GalteRia.Interaction
{
	    public interface INormalizedValueProvider
    {
		float NormalizedValue { get; }
    }
}
