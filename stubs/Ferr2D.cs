// Stand-in for the Ferr2D terrain asset: the path terrain component.
public class Ferr2DT_PathTerrain : UnityEngine.MonoBehaviour {
  public UnityEngine.Material TerrainMaterial;
}
