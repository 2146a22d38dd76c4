/*
 * Asset describing one company. It holds banners, backdrops, loading and battle audio, a motto, a
 * display name, and sprites for the beaten and available states in normal, hovered and selected
 * forms.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CompanySO", menuName = "My Game/Units/CompanySO")]
public class CompanySO : ScriptableObject
{
    public Sprite banner;
    public Sprite subBanner;
    public Sprite backDrop;
    public Texture renderedBackdrop;
    public AudioClip companyLoadingAudioClip;
    public AudioClip companyDatabattleMusic;
    
    [TextArea]public string motto;
    public string displayName;
    public Sprite beatenSprite;
    public Sprite beatenHoveredSprite;
    public Sprite beatenSelectedSprite;
    public Sprite availableSprite;
    public Sprite availableHoveredSprite;
    public Sprite availableSelectedSprite;

    public void playLoadingAudioClip()
    {
        // Playback goes through the shared SoundManager instance, not through a source on the
        // asset.
        StaticInstance<SoundManager>.Instance.PlaySound(companyLoadingAudioClip);
    }

    public string GetName()
    {
        return name;
    }

}
