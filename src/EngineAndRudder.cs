/*
 * Pushes a boat's Rigidbody every physics step with an engine thrust and a sideways rudder force,
 * and keeps the compass text, rudder model and propeller in step with the inputs.
 * CurrentEngineForce and CurrentRudderAngle are set from UI sliders through SetEnginePower and
 * SetRudderAngle, or through the normalized setters. FixedUpdate passes the dead-zoned thrust, the
 * thrust direction and the body position to an IRudderBehaviour, which estimates velocity from the
 * position it saw on its previous call. Start creates that behaviour, so it has to run before the
 * first FixedUpdate.
 */
using UnityEngine;
using UnityEngine.UI;

public class EngineAndRudder : MonoBehaviour {

  #region Fields

  public Transform EngineForcePoint;
  public Transform RudderForcePoint;
  public float CurrentEngineForce;
  /// <summary>
  /// Signed rudder angle in degrees; the rudder model turns by its negative about its local y axis.
  /// </summary>
  public float CurrentRudderAngle;

  public Text EnginePowerText;
  public Text RudderAngleText;
  public Text CompassText;

  public Rigidbody Rigidbody;

  public Slider EnginePowerSlider;
  public Slider RudderSlider;

  public Transform RudderTransform;
  public Transform PropellerTransform;

  private Vector3 previousRigidBodyPosition;
  private Quaternion initialRudderRotation;

  private IRudderBehaviour rudderBehaviour = null;
  public float MaxEngineForce = 8000f;
  public float EngineForceAdjustment = 1f;
  public float EngineZeroDelta = 250f;
  public float VelocityForceAdjustment = 100f;
  public float MaxRudderAngle = 90f;
  public float RudderAngleAdjustment = 1f;

  #endregion

  public float EngineForceSplitedNormal {
    set {
      // For example, 0.5 with MaxEngineForce 8000 sets 4000, and -1 sets -8000.
      CurrentEngineForce = value * MaxEngineForce;
    }
  }

  public float RudderAngleSplitedNormal {
    set {
      // For example, 0.5 with MaxRudderAngle 90 sets 45 degrees.
      CurrentRudderAngle = value * MaxRudderAngle;
    }
  }

  // Start is called before the first frame update
  void Start() {
    previousRigidBodyPosition = Rigidbody.transform.position;
    // The rudder model is optional, as in FixedUpdate.
    initialRudderRotation = RudderTransform != null ? RudderTransform.localRotation : Quaternion.identity;

    // The position history starts at the current position, so the first step's velocity estimate
    // counts only movement since Start.
    rudderBehaviour = new LinearRudderBehavior(
      Rigidbody.transform.position,
      MaxRudderAngle,
      EngineForceAdjustment,
      VelocityForceAdjustment,
      RudderAngleAdjustment);

    Debug.Log($"{initialRudderRotation.eulerAngles}");
  }

  void FixedUpdate() {
    var engineForceDirection = EngineForcePoint.forward;
    var engineForce = CalculateEngineForce();
    Rigidbody.AddForceAtPosition(engineForceDirection.normalized * engineForce, EngineForcePoint.position);

    // Gets the dead-zoned thrust, so inside the dead zone only the velocity term drives the rudder
    // force.
    var rudderForce = rudderBehaviour.Calculate(CurrentRudderAngle, engineForceDirection, engineForce, Rigidbody.transform.position);
    // A positive result pushes toward the rudder point's local left, a negative one toward its
    // right.
    Rigidbody.AddForceAtPosition(-RudderForcePoint.right.normalized * rudderForce, RudderForcePoint.position);

    if (CompassText != null) {
      CompassText.text = Rigidbody.transform.rotation.eulerAngles.y.ToString("##0");
    }

    if(RudderTransform != null) {
      // Rebuilt each step from the rotation saved in Start, so the offset never accumulates; an
      // angle of 30 sets y to the initial y minus 30.
      RudderTransform.localEulerAngles = new Vector3(
        initialRudderRotation.eulerAngles.x,
        initialRudderRotation.eulerAngles.y - CurrentRudderAngle,
        initialRudderRotation.eulerAngles.z);
    }

    if (PropellerTransform != null) {
      // The spin about the local up axis grows with the raw engine value. For example, 4000 gives
      // 40 degrees per step, even inside the thrust dead zone.
      PropellerTransform.Rotate(Vector3.up, CurrentEngineForce * 0.01f);
    }
  }

  private float CalculateEngineForce() {
    var engineForce = 0.0f;
    // The test is strict: with EngineZeroDelta 250, both 250 and 200 give 0, while 300 and -300
    // pass through unchanged.
    if (CurrentEngineForce > EngineZeroDelta || CurrentEngineForce < -EngineZeroDelta) {
      engineForce = CurrentEngineForce;
    }
    return engineForce;
  }

  public void SetEnginePower() {
    if (EnginePowerSlider != null) {
      // The slider value is copied unscaled, unlike the normalized setter, so the slider's range
      // is the force range.
      CurrentEngineForce = EnginePowerSlider.value;
      if (EnginePowerText != null) {
        EnginePowerText.text = CurrentEngineForce.ToString("####0");
      }
    }
  }

  public void SetRudderAngle() {
    if (RudderSlider != null) {
      CurrentRudderAngle = RudderSlider.value;
      if (RudderAngleText != null) {
        RudderAngleText.text = CurrentRudderAngle.ToString("##0");
      }
    }
  }

  #region Classes

  /// <summary>
  /// Shapes the force by a curve: the factor rises as a sine to 1 at ±60 degrees, falls back to 0
  /// at ±90, and stays 0 beyond ±90.
  /// </summary>
  public class ExtendedSinusRudderBehavior : IRudderBehaviour {

    private Vector3 previousRigidBodyPosition;

    private readonly float engineForceAdjustment;
    private readonly float velocityForceAdjustment;
    private readonly float rudderAngleAdjustment;

    public ExtendedSinusRudderBehavior(Vector3 initialPreviousRigidBodyPosition,
      float engineForceAdjustment, float velocityForceAdjustment, float rudderAngleAdjustment) {

      previousRigidBodyPosition = initialPreviousRigidBodyPosition;
      this.engineForceAdjustment = engineForceAdjustment;
      this.velocityForceAdjustment = velocityForceAdjustment;
      this.rudderAngleAdjustment = rudderAngleAdjustment;
    }

    public float Calculate(float currentRudderAngle, Vector3 engineForceDirection, float currentEngineForce, Vector3 rigidBodyPosition) {

      var highRudderCutting = 60f;

      var radianAngle = currentRudderAngle * Mathf.PI / 180.0f;
      var angleAdjustedValue = 0f;



      if (currentRudderAngle >= -highRudderCutting && currentRudderAngle <= highRudderCutting) {
        // Stretches the sine so its peak lands at 60 degrees: 30 gives sin(45°) ≈ 0.71, and 60
        // gives 1.
        angleAdjustedValue = Mathf.Sin(90f / highRudderCutting * radianAngle);
      }
      else if (currentRudderAngle > highRudderCutting && currentRudderAngle <= 90f) {
        // Falls from 1 at 60 degrees to 0 at 90; for 75 the argument is 3 × (75° − 120°) = −135°,
        // so the factor is −cos(−135°) ≈ 0.71.
        angleAdjustedValue = -Mathf.Cos(90f / (90f - highRudderCutting) * (radianAngle - (highRudderCutting / 90f * Mathf.PI)));
      }
      else if (currentRudderAngle >= -90f && currentRudderAngle < -highRudderCutting) {
        // Mirrors the positive side: −60 gives cos(−540°) = −1 and −90 gives 0.
        angleAdjustedValue = Mathf.Cos(90f / (90f - highRudderCutting) * (radianAngle - (highRudderCutting / 90f * Mathf.PI)));
      }

      // Called from FixedUpdate, Time.deltaTime is the fixed step, so this is the body's average
      // velocity since the previous call.
      var velocity = (rigidBodyPosition - previousRigidBodyPosition) / Time.deltaTime;
      previousRigidBodyPosition = rigidBodyPosition;
      var velocityAngle = Vector3.Angle(engineForceDirection, velocity);
      // Squared speed signed by direction: moving along the thrust direction gives +speed², moving
      // against it gives −speed², and moving sideways gives 0.
      var adjustedVelocityAngle = velocity.sqrMagnitude * Mathf.Cos(velocityAngle * Mathf.PI / 180f);
      var enginePowerForce = currentEngineForce * engineForceAdjustment;
      var currentVelocityForce = adjustedVelocityAngle * velocityForceAdjustment;
      var totalForce = enginePowerForce + currentVelocityForce;
      return angleAdjustedValue * totalForce * rudderAngleAdjustment;
    }
  }

  public class LinearRudderBehavior : IRudderBehaviour {

    private Vector3 previousRigidBodyPosition;

    private readonly float maxRudderAngle;
    private readonly float engineForceAdjustment;
    private readonly float velocityForceAdjustment;
    private readonly float rudderAngleAdjustment;
    

    public LinearRudderBehavior(Vector3 initialPreviousRigidBodyPosition, float maxRudderAngle,
      float engineForceAdjustment, float velocityForceAdjustment, float rudderAngleAdjustment) {
      previousRigidBodyPosition = initialPreviousRigidBodyPosition;
      this.maxRudderAngle = maxRudderAngle;
      this.engineForceAdjustment = engineForceAdjustment;
      this.velocityForceAdjustment = velocityForceAdjustment;
      this.rudderAngleAdjustment = rudderAngleAdjustment;
    }


    public float Calculate(float currentRudderAngle, Vector3 engineForceDirection, float currentEngineForce, Vector3 rigidBodyPosition) {
      var velocity = (rigidBodyPosition - previousRigidBodyPosition) / Time.deltaTime;
      previousRigidBodyPosition = rigidBodyPosition;
      var velocityAngle = Vector3.Angle(engineForceDirection, velocity);
      var adjustedVelocityAngle = velocity.sqrMagnitude * Mathf.Cos(velocityAngle * Mathf.PI / 180f);
      // For example, angle 45 with max 90 gives 0.5; thrust 4000 and 2 m/s straight ahead give
      // 4000 + 4 × 100 = 4400, so with both other adjustments at 1 the result is 2200.
      var angleAdjustedValue = 1f / maxRudderAngle * currentRudderAngle;
      var enginePowerForce = currentEngineForce * engineForceAdjustment;
      var currentVelocityForce = adjustedVelocityAngle * velocityForceAdjustment;
      var totalForce = enginePowerForce + currentVelocityForce;
      return angleAdjustedValue * totalForce * rudderAngleAdjustment;
    }
  }

  public interface IRudderBehaviour {
    float Calculate(float currentRudderAngle, Vector3 engineForceDirection, float currentEngineForce, Vector3 rigidBodyPosition);
  }

  #endregion
}
