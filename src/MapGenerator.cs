/*
 * Builds a random board: it asks the board singleton for a new map of w-2 by h-2 and sets every
 * tile's terrain, then stamps rectangular open islands. The first island gets upload spots and the
 * second always gets enemy units. Later islands get units half the time, and any island after the
 * first may also get credit items. All board access goes through
 * StaticInstance<BoardGame>.Instance, so that instance must exist before OnClickGenerate runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapGenerator : MonoBehaviour
{
    public List<BaseUnitSO> enemiesList;
    
    public void OnClickGenerate() {
        int w = StaticInstance<BoardGame>.Instance.getWidth();
        int h = StaticInstance<BoardGame>.Instance.getHeight();
        StaticInstance<BoardGame>.Instance.GenerateNewMap(w-2, h-2);
        
        for (int y = 0; y < h; y++) {
            for (int x = 0; x < w; x++) {
                // Integer Random.Range excludes its upper bound, so this always yields -1, and
                // every tile is set to TerrainType value -1.
                TerrainType t = (TerrainType)Random.Range(-1, 0); // For now not generattng wall, those are just as square as the ocean
                StaticInstance<BoardGame>.Instance.GetTileAt(x, y).SetTerrain(t);
            }
        }
        
        //Islands - Decorative idea - Sharp&Square X Soft Border you could have so many combs .
        int numIslands = Random.Range(2, 10);
        Debug.Log("Num islands " + numIslands);
        for (int i = 0; i < numIslands; i++) {
            // make islands!
            int decorative = Random.Range(0, 10);

            // Sizes run from 1 to w-2 and 1 to h-2, and any area under 4 is forced to 2x2; for
            // example, 1 by 3 has area 3 and becomes 2 by 2.
            int islandW = Random.Range(1, w - 1);
            int islandH = Random.Range(1, h - 1);
            if (islandW * islandH < 4) {
                islandW = 2;
                islandH = 2;
            }
            
            // The centre x lies in 2..w-2 and y in 2..h-2.
            Vector2Int start = new Vector2Int(Random.Range(2, w-1), Random.Range(2, h-1));
            
            //GatherTiles
            List<Tile> islandTiles = new List<Tile>();
            // Spans exactly islandH rows centred on start; for example, start.y 5 with height 3
            // gives rows 4, 5 and 6.
            for (int y = start.y - islandH / 2; y < start.y + islandH / 2 + islandH % 2; y++) {
                // Border rows and columns are skipped, so a clipped island can hold fewer than
                // islandW*islandH tiles.
                if (y < 1 || y >= h - 1) continue;
                for (int x = start.x - islandW / 2; x < start.x + islandW / 2 + islandW % 2; x++) {
                    if (x < 1 || x >= w - 1) continue;
                    Tile t = StaticInstance<BoardGame>.Instance.GetTileAt(x, y);
                    if (t != null) {
                        islandTiles.Add(t);
                        t.SetTerrain(TerrainType.open);
                        t.SetDecorative(decorative);
                    }
                }
            }
            
            //First island joker - Drop Uploader Spots!
            if (i == 0) {
                // Asks for 2 to 5 spots, but PickN caps the count at the island's tile count.
                int selectNum = Random.Range(2, 6);
                List<Tile> selected = G3Utils.PickN(islandTiles, selectNum);
                int selNum = selected.Count;
                Debug.Log(selNum + " picks");
                Debug.Log(islandTiles.Count + " total island w " + islandW + " h " + islandH);
                
                foreach (Tile t in selected) {
                    StaticInstance<BoardGame>.Instance.SpawnBoardItemAt(StaticInstance<BoardGame>.Instance._uploadSpotSO, t.x, t.y);
                }
            } 
            
            //The rest islands got Units and resources
            
            if (i > 0) {
                // Island index 1 always spawns units; later islands spawn them only when the roll
                // is above 0.5.
                if (i == 1 || Random.Range(0f, 1f) > .5f) { //second island always gets units
                    int selectNum = Random.Range(1, 4);
                    List<Tile> selected = G3Utils.PickN(islandTiles, selectNum);
                    foreach (Tile t in selected) {
                        // enemiesList needs at least one entry for this index to exist.
                        BaseUnitSO unitData = enemiesList[Random.Range(0, enemiesList.Count)];
                        // Tiles that already hold a unit or a board item are skipped, so fewer
                        // units than selectNum may appear.
                        if (StaticInstance<BoardGame>.Instance.GetUnitAt(t.x, t.y) == null && 
                            StaticInstance<BoardGame>.Instance.GetBoardItemAt(t.x, t.y) == null) {
                            
                            StaticInstance<BoardGame>.Instance.SpawnUnitAt(1, unitData, t.x, t.y);

                            BaseUnit unit = StaticInstance<BoardGame>.Instance.GetUnitAt(t.x, t.y);
                            
                            // Units whose maxSize is above 1 get one tail segment on a randomly
                            // chosen adjacent cell.
                            if (unit != null && unit.stats.maxSize > 1) {
                                Vector2Int marcha = G3Utils.GetRandomCardinalDir();
                                Vector2Int tmpPos = new Vector2Int(t.x, t.y);
                                
                                Vector2Int pos =  marcha + tmpPos;
                                
                                unit.AddTailAt(pos.x, pos.y);
                            }
                        }
                    }
                }
            }
            
            
            // About a 30% chance per island, and never on the first island.
            if (i > 0 && Random.Range(0f, 1f) > .7f ) { //not for solit island tho, lets give the player a ... a fews steps to get safe on island one.
                //credits
                int selectNum = Random.Range(1, 4);
                List<Tile> selected = G3Utils.PickN(islandTiles, selectNum);
                foreach (Tile t in selected) {
                    BaseUnitSO unitData = StaticInstance<ResourceManager>.Instance.getUnit("Sentinel");
                    if (StaticInstance<BoardGame>.Instance.GetUnitAt(t.x, t.y) == null && 
                        StaticInstance<BoardGame>.Instance.GetBoardItemAt(t.x, t.y) == null) {
                        
                        // Credits are only placed on tiles with no unit and no board item.
                        StaticInstance<BoardGame>.Instance.SpawnBoardItemAt(StaticInstance<BoardGame>.Instance._creditSO, t.x, t.y);
                    }
                }
            }
        }
    }
}
