/*
 * Pony variants of the init parts. The pony screens part moves the customize screen under the
 * screens root before the base step hides all screens, so the customize screen starts hidden along
 * with the rest.
 */
using Assets.Code.Configuration;
using Assets.Code.Screens;

namespace Assets.Code.Init {
  public class ScreensInitPartPony : ScreensInitPart {
    readonly PonyCustomizeScreen.Init ponyInit;

    public ScreensInitPartPony(ScreensInitPartArgs args, PonyCustomizeScreen.Init ponyInit) : base(args) {
      this.ponyInit = ponyInit;
    }

    public override void init() {
      ponyInit.screen.transform.SetParent(screens.transform, worldPositionStays: false);
      base.init();
    }
  }

  public class PurchasesInitPartPony : PurchasesInitPart {
    public PurchasesInitPartPony(PurchasesInitPartArgs args, ScreensInitPartPony screensPart) : base(args) {}
  }

  public class PonyGameConfig : AdvancedGameConfig {}
}
