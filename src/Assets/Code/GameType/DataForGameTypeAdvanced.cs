/*
 * Marks advanced-flavor game data, which MainInit casts to whenever the data is not pony data.
 */
namespace Assets.Code.GameType {
  public class DataForGameTypeAdvanced : DataForGameType {}
}
