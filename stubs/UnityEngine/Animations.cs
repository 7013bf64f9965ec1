// Stand-in for Unity's ParentConstraint (host stand-in, see README.md): each frame, while active and
// with a source, it places its object at source.position + source.rotation * translationOffset,
// turned by source.rotation * Euler(rotationOffset).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Animations
{
    public struct ConstraintSource
    {
        public Transform sourceTransform { get; set; }
        public float weight { get; set; }
    }

    public class ParentConstraint : Behaviour
    {
        [SerializeField] List<ConstraintSource> sources = new List<ConstraintSource>();
        [SerializeField] List<Vector3> translationOffsets = new List<Vector3>();
        [SerializeField] List<Vector3> rotationOffsets = new List<Vector3>();

        public bool constraintActive { get; set; }
        public int sourceCount => sources.Count;

        public int AddSource(ConstraintSource source)
        {
            sources.Add(source);
            translationOffsets.Add(Vector3.zero);
            rotationOffsets.Add(Vector3.zero);
            return sources.Count - 1;
        }

        public void RemoveSource(int index)
        {
            Check(index);
            sources.RemoveAt(index);
            translationOffsets.RemoveAt(index);
            rotationOffsets.RemoveAt(index);
        }

        public ConstraintSource GetSource(int index) { Check(index); return sources[index]; }
        public Vector3 GetTranslationOffset(int index) { Check(index); return translationOffsets[index]; }
        public void SetTranslationOffset(int index, Vector3 value) { Check(index); translationOffsets[index] = value; }
        public Vector3 GetRotationOffset(int index) { Check(index); return rotationOffsets[index]; }
        public void SetRotationOffset(int index, Vector3 value) { Check(index); rotationOffsets[index] = value; }

        void Check(int index)
        {
            if (index < 0 || index >= sources.Count) throw new ArgumentOutOfRangeException(nameof(index), "Constraint source index out of range");
        }

        internal void Evaluate()
        {
            if (!constraintActive || !enabled) return;
            var weighted = Enumerable.Range(0, sources.Count).Where(i => sources[i].sourceTransform != null && sources[i].weight > 0).ToArray();
            var total = weighted.Sum(i => sources[i].weight);
            if (total <= 0) return;
            var position = Vector3.zero;
            Quaternion? rotation = null;
            var sum = 0f;
            foreach (var i in weighted)
            {
                var source = sources[i].sourceTransform;
                position += (source.position + source.rotation * translationOffsets[i]) * (sources[i].weight / total);
                var own = source.rotation * Quaternion.Euler(rotationOffsets[i]);
                sum += sources[i].weight;
                rotation = rotation is null ? own : Quaternion.Slerp(rotation.Value, own, sources[i].weight / sum);
            }
            transform.SetPositionAndRotation(position, rotation.Value);
        }
    }
}
