using Assets.Code.Screens.Dialog;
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

    public ModalDialog createShortInfo(string text, string closeText, ModalDialog.ButtonColor buttonColor, int height) {
      var dialog = new GameObject("dialog").AddComponent<ModalDialog>();
      dialog.transform.SetParent(parent, worldPositionStays: false);
      dialog.text = text;
      dialog.closeText = closeText;
      dialog.buttonColor = buttonColor;
      dialog.height = height;
      return dialog;
    }
  }
}
