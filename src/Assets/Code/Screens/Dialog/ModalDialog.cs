/*
 * Defines the modal dialog component's fields and a factory that builds each dialog on a new
 * GameObject under one parent transform. The factory copies the text, close text, button colour
 * and height onto it.
 */
using UnityEngine;

namespace Assets.Code.Screens.Dialog {
  public class ModalDialog : MonoBehaviour {
    public enum ButtonColor { ORANGE }

    public string text, closeText;
    public ButtonColor buttonColor;
    public int height;
  }
}

namespace Assets.Code.Screens.Factories {
  public class DialogFactory {
    readonly Transform parent;

    public DialogFactory(Transform parent) { this.parent = parent; }

    public Dialog.ModalDialog createShortInfo(string text, string closeText, Dialog.ModalDialog.ButtonColor buttonColor, int height) {
      var dialog = new GameObject("dialog").AddComponent<Dialog.ModalDialog>();
      // With worldPositionStays false, the dialog keeps its local transform values relative to the
      // parent instead of its world position.
      dialog.transform.SetParent(parent, worldPositionStays: false);
      dialog.text = text;
      dialog.closeText = closeText;
      dialog.buttonColor = buttonColor;
      dialog.height = height;
      return dialog;
    }
  }
}
