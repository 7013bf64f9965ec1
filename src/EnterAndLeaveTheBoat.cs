/*
 * Attaches the Player to this boat while a specific collider is inside this trigger. On entry the
 * Player's FollowMe2 is told to follow this transform, and on exit it is told to follow nothing.
 * The match is by GameObject name, so any collider on an object named like
 * ComponentHoldingCollider's object counts.
 */
using GalteRia.Common.Scripts;
using GalteRia.Transport;
using UnityEngine;


public class EnterAndLeaveTheBoat : MonoBehaviour {


  #region Fields
  private DeBug debug;

  public bool ShowDebug = false;
  public GameObject Player;
  public Collider ComponentHoldingCollider;
  #endregion

  #region Methods

  private void Start() {

    debug = new DeBug(ShowDebug);
  }

  void OnTriggerEnter(Collider collider) {
    debug.Log("collider.gameObject.name: " + collider.gameObject.name + ", ComponentHoldingCollider.gameObject.name: " + ComponentHoldingCollider.gameObject.name);
    if (collider.gameObject.name.Equals(ComponentHoldingCollider.gameObject.name)) {
      debug.Log("Entered the boat. Collider of: " + collider.gameObject.name);

      // Nothing happens when Player is unset or has no FollowMe2.
      IFollowMe follow = Player?.GetComponent<FollowMe2>();

      follow?.SetObjectToFollow(transform);
    }
  }

  void OnTriggerExit(Collider collider) {
    if (collider.gameObject.name.Equals(ComponentHoldingCollider.gameObject.name)) {
      debug.Log("Person over board!");
      FollowMe2 follow = Player?.GetComponent<FollowMe2>();
      if (follow != null) {
        follow.SetObjectToFollow(null);
      }
    }
  }

  #endregion
}
