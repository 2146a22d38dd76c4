/*
 * Asset holding a level's grid size (20 by 20 by default), its data as a text asset or inline JSON
 * string, and a company.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "LevelSO", menuName = "My Game/LevelSO")]
public class LevelSO : ScriptableObject
{
    public int height = 20;
    public int width = 20;

    public TextAsset levelTextAsset;

    [TextArea(10, 10)]
    public string levelJSONString;

    [SerializeField]
    public CompanySO company;


    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
