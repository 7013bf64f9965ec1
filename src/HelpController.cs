/*
 * Shows a list of help objects at start and then toggles them with keys. Key presses are ignored
 * while an IMGUI control holds input, that is, while hotControl is nonzero.
 */
using System.Collections.Generic;
using UnityEngine;

public class HelpController : MonoBehaviour {

  #region Fields

  private bool isHelpVisible;

  public KeyCode OnKey = KeyCode.F1;
  public KeyCode OffKey = KeyCode.F1;

  public List<Transform> HelpObjects;

  #endregion

  #region Methods

  // Start is called before the first frame update
  void Start() {
    SetObjectsActivation(true);
  }

  // Update is called once per frame
  void Update() {
    if (!isHelpVisible && Input.GetKeyDown(OnKey) && GUIUtility.hotControl == 0) {
      SetObjectsActivation(true);
      // Returning here keeps a single press from switching the help on and straight back off when
      // OnKey and OffKey are the same key, as they are by default.
      return;
    }
    if (isHelpVisible && Input.GetKeyDown(OffKey) && GUIUtility.hotControl == 0) {
      SetObjectsActivation(false);
      return;
    }
  }

  private void SetObjectsActivation(bool isActive) {
    isHelpVisible = isActive;
    foreach (var item in HelpObjects) {
      item.gameObject.SetActive(isActive);
    }
  }
  #endregion
}
