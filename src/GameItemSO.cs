/*
 * Asset for a game item whose main color is derived from its head texture whenever the texture
 * reference changes in the editor.
 */
using UnityEngine;
[CreateAssetMenu(fileName = "GameItemSO", menuName = "My Game/Units/GameItemSO")]
public class GameItemSO : ScriptableObject
{
    [SerializeField] private Texture2D _headTexture;
    public Sprite sprite;
    public Sprite bodySprite;
    public Color32 mainColor;

    public Texture2D HeadTexture { get; set; }
    public void OnValidate()
    {
        // HeadTexture's backing field is not serialized, so after a reload it is null and the next
        // OnValidate re-derives mainColor from _headTexture.
        if (HeadTexture != _headTexture)
        {
            Debug.Log("texture updated from " + HeadTexture + " to " + _headTexture);
            HeadTexture = _headTexture;
            mainColor = G3TextureAnalysisUtil.MainColorFromTexture(HeadTexture);
            Debug.Log("Head texture is " + HeadTexture);
        }
        
    }
    public string getName()
    {
        return name;
    }

    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
