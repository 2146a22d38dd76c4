using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Template asset for one unit type. UnitFactory picks the unit class from this asset's name, so
/// renaming an asset can change its behaviour.
/// </summary>
[CreateAssetMenu(fileName = "BaseUnitSO", menuName = "My Game/Units/BaseUnitSO")]
public class BaseUnitSO : ScriptableObject
{
    [SerializeField]private Texture2D _headTexture;
    public Sprite sprite;
    public Sprite bodySprite;
    public Color32 mainColor;
    public Color32 secondColor;

    [field: SerializeField]
    public Texture2D HeadTexture { get; set; }
    public string FlavorText;
    public string FlavorTextAlternate;
    public int tier;
    public List<ActionDefInstance> abilities;
    public Definition definition;
    public void OnValidate()
    {
        // HeadTexture's backing field is serialized, so it survives a reload. Both colors are
        // re-sampled only when the texture reference changes, so hand-edited colors survive until
        // then.
        if (HeadTexture != _headTexture)
        {
            Debug.Log("texture updated from " + HeadTexture + " to " + _headTexture);
            HeadTexture = _headTexture;
            mainColor = G3TextureAnalysisUtil.ColorFromTextureByPixel(HeadTexture, 0, 4); //Faction Color
            secondColor = G3TextureAnalysisUtil.ColorFromTextureByPixel(HeadTexture, 3, 0); //Baby's Color
            Debug.Log("Head texture is " + HeadTexture);
        }
        
    }
    public string getName()
    {
        return name;
    }

}
