/*
 * Abstracts setting float, Vector4 and texture values keyed by integer parameter identifiers.
 */
using UnityEngine;

namespace Crest
{
    public interface IPropertyWrapper
    {
        void SetFloat(int param, float value);
        void SetVector(int param, Vector4 value);
        void SetTexture(int param, Texture value);
    }
}
