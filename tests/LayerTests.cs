/*
 * Checks that SingleUnityLayer accepts indices 1 to 31 only, keeps its old index when given 0 or
 * 32, and uses Mask as the single bit 1 << index.
 */
using Xunit;

namespace GalteRia.Tests
{
    public class LayerTests
    {
        [Fact]
        public void Layer_TakesOneToThirtyOneOnly_MaskIsShiftedIndex()
        {
            var layer = new SingleUnityLayer();
            layer.Set(5);
            Assert.Equal(5, layer.LayerIndex);
            Assert.Equal(1 << 5, layer.Mask);
            layer.Set(0);
            layer.Set(32);
            Assert.Equal(5, layer.LayerIndex);
            layer.Set(31);
            // At index 31 the mask is 1 << 31, the sign bit of an int.
            Assert.Equal(1 << 31, layer.Mask);
        }
    }
}
