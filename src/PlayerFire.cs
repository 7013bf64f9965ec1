/*
 * Holds an inspector fire strength and color; it has no behaviour of its own.
 */
using UnityEngine;

public class PlayerFire : MonoBehaviour {
  #region Fields
  public float fireStrength = 500f;
  public Color nextColor = Color.red;
  #endregion

}
