using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The loading screen before a battle, showing the company it is against.
/// </summary>
public class BattleLoadingScript : MonoBehaviour {
    [SerializeField] private Image _banner;
    [SerializeField] private Image _subBanner;
    [SerializeField] private TMP_Text _companyName;
    [SerializeField] private TMP_Text _motto;

    public void Begin(CompanySO company) {
        gameObject.SetActive(true);
        _banner.sprite = company.banner;
        _subBanner.sprite = company.subBanner;
        _companyName.text = company.displayName;
        _motto.text = company.motto;
        company.playLoadingAudioClip();
    }

    public void Hide() {
        gameObject.SetActive(false);
    }
}
