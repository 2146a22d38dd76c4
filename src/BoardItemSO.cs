/*
 * Asset pairing a sprite with the BoardItem value it stands for on the board.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "BoardItemSO", menuName = "My Game/BoardItems/BoardItemSO")]
public class BoardItemSO : ScriptableObject
{
    public Sprite sprite;
    public BoardItem itemType;

    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
