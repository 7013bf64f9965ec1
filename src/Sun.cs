/*
 * Moves this object around the world origin each frame, either at a steady Speed or by the change
 * in a set or provided angle, and keeps it facing the origin. The pitch of SunLight's rotation is
 * mapped to an intensity from 0 to 1 between SunMin and SunMax. That intensity is applied to the
 * light, the ambient lighting and the reflections. Each frame it then broadcasts whether the pitch
 * is below SetFireLightOnAt.
 */
using GalteRia.Common.Scripts;
using GalteRia.Interaction;
using UnityEngine;

public class Sun : MonoBehaviour {
  #region Fields
  public float Speed = 10;
  public Vector3 RotationAxis;
  public Light SunLight;
  private float Intensity;

  public float SunMin = -10;
  public float SunMax = 30;

  public float SetFireLightOnAt = 0;

  /// <summary>
  /// If true, the sun moves automatically. Else SunRotationAngle will be used.
  /// </summary>
  public bool UseAutomaticSunWalk = true;

  [SerializeField, RequireInterface(typeof(IValueProvider))]
  private Object sunRotationAngleProvider = null;

  public float SunRotationAngle = 0;
  private float previousSunRotationAngle = 0;
  #endregion

  #region Properties

  public IValueProvider SunRotationAngleProvider {
    // The cast gives null when the assigned object does not implement IValueProvider.
    get => sunRotationAngleProvider as IValueProvider;
  }

  #endregion
  private void Start() {
  }

  private void Update() {
    if (UseAutomaticSunWalk) {
      transform.RotateAround(Vector3.zero, RotationAxis, Speed * Time.deltaTime);
    } else {
      if (this.SunRotationAngleProvider != null) {
        SunRotationAngle = SunRotationAngleProvider.Value;
      }

      if (previousSunRotationAngle != SunRotationAngle) {
        // Rotates only by the change, so going from 30 to 45 turns the object 15 degrees.
        var rotationDifference = SunRotationAngle - previousSunRotationAngle;
        transform.RotateAround(Vector3.zero, RotationAxis, rotationDifference);
        previousSunRotationAngle = SunRotationAngle;
      }
    }

    transform.LookAt(Vector3.zero);

    var sunX = SunLight.transform.rotation.eulerAngles.x;
    if (sunX <= 360 && sunX > 180) {
      // Unwraps the Euler angle into a signed range, so 350 becomes −10.
      sunX -= 360;
    }
    if (sunX > SunMax) {
      Intensity = 1;
    } else if (sunX < SunMin) {
      Intensity = 0;
    } else {
      // With the defaults, a pitch of 10 gives |−10 − 10| / 40 = 0.5.
      Intensity = Mathf.Abs(SunMin - sunX) / Mathf.Abs(SunMax - SunMin);
    }

    SunLight.intensity = Intensity;
    RenderSettings.ambientIntensity = Intensity;
    RenderSettings.reflectionIntensity = Intensity;

    Debug.Log($"sunX {sunX}  Intensity {Intensity}");

    EventAggregator.SendMsg("ChangeFireLightStatus", sunX < SetFireLightOnAt);
  }

}
