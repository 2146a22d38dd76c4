/*
 * Fills the scroll content with one load slot per save game: existing slots are destroyed first,
 * then a prefab copy is placed under content for each save and given that save's data.
 */
using UnityEngine;

public class LoadSaveGamesModal : MonoBehaviour
{
    public GameObject content;
    public GameObject loadSlotPrefab;
    
    void Start()
    {

    }

    public void OnClick()
    {
    }

    private void DeleteAllContent()
    {
        foreach(LoadSlotScript slot in content.GetComponentsInChildren<LoadSlotScript>())
        {
            Destroy(slot.gameObject);
        }
    }

    public void LoadContent()
    {
        Debug.Log("loading save games into scroll");
        // first delete all content
        DeleteAllContent();
        
        // get all save games
        // for each insert a new save slot
        foreach(SaveGameData saveGame in SaveUtil.GetAllSaveGames(true))
        {
            var temp = Instantiate(loadSlotPrefab, content.transform);
            // The slot script is searched for in children, so it may sit on the prefab root or
            // deeper.
            var loadSlotScript = temp.GetComponentInChildren<LoadSlotScript>();
            loadSlotScript.SetContent(saveGame);
        }
    }
}
