using GalteRia.Common.Scripts;
using UnityEngine;

public class FireLightForUnityLight : MonoBehaviour {
  #region Methods

  void Start() {

    EventAggregator.GenericCall += OnGenericCall;
  }

  /// <summary>
  /// A destroyed component leaves the static event, so later broadcasts no longer reach it.
  /// </summary>
  void OnDestroy() {
    EventAggregator.GenericCall -= OnGenericCall;
  }

  /// <summary>
  /// Only the "ChangeFireLightStatus" message is handled. Its argument is cast to bool, so any
  /// other payload type throws. Objects without a Light ignore the message.
  /// </summary>
  private void OnGenericCall(string methodName, object arg) {
    if (methodName.Equals("ChangeFireLightStatus") && TryGetComponent<Light>(out var light)) {
      light.enabled = (bool)arg;
    }
  }

  #endregion

}
