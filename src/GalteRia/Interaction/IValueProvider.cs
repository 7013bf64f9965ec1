/*
 * Exposes a single read-only float value to whatever consumes it.
 */
namespace GalteRia.Interaction
{
	public interface IValueProvider
    {
		float Value { get; }
    }
}
