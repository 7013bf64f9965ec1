/*
 * Plays a hand grab animation in response to an InteractionController. Start subscribes to the
 * controller's InteractionStarted and InteractionStopped events, whose handlers set the Animator
 * triggers CloseHand and OpenHand, and OnDestroy removes both handlers. If no controller is
 * assigned when Start runs, the hand never subscribes and keeps its current animation state.
 */
using GalteRia.Interaction;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class HandController : MonoBehaviour {
  #region Fields
  private Animator animator;

  public bool ShowDebug = false;
  public InteractionController InteractionController;
  #endregion

  #region Methods
  private void Start() {
    // RequireComponent keeps an Animator on this object, so GetComponent finds one here.
    animator = GetComponent<Animator>();

    if (InteractionController != null) {
      if (ShowDebug) {
        Debug.Log("InteractionController found");
      }
      InteractionController.InteractionStarted += OnInteractionStarted;
      InteractionController.InteractionStopped += OnInteractionStopped;
    }
  }

  // A destroyed hand leaves the controller's events, so the controller no longer calls it.
  private void OnDestroy() {
    if (InteractionController != null) {
      InteractionController.InteractionStarted -= OnInteractionStarted;
      InteractionController.InteractionStopped -= OnInteractionStopped;
    }
  }

  private void OnInteractionStarted(IInteractive interactive, Vector3 position, Quaternion rotation) {
    if (ShowDebug) {
      Debug.Log("OnInteractionStarted");
    }
    BendFinger();
  }

  private void OnInteractionStopped(IInteractive interactive, Vector3 position, Quaternion rotation) {
    if (ShowDebug) {
      Debug.Log("OnInteractionStopped");
    }
    ReleaseFinger();
  }

  private void Update() {
  }

  private void BendFinger() {
    animator.SetTrigger("CloseHand");
  }

  private void ReleaseFinger() {
    animator.SetTrigger("OpenHand");
  }

  #endregion


}
