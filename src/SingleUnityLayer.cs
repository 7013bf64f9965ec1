using UnityEngine;

[System.Serializable]
public class SingleUnityLayer {

  [SerializeField] private int m_LayerIndex = 0;

  public int LayerIndex {
    get {
      return m_LayerIndex;
    }
  }

  /// <summary>
  /// Sets the index;
  /// </summary>
  /// <param name="_layerIndex">The layer index</param>
  public void Set(int _layerIndex) {
    // Only layers 1 to 31 are accepted. Other values, including 0, leave the index unchanged.
    if (_layerIndex > 0 && _layerIndex < 32) {
      m_LayerIndex = _layerIndex;
    }
  }

  /// <summary>
  /// Get the calculated LayerMask;
  /// </summary>
  public int Mask => 1 << m_LayerIndex;
}
