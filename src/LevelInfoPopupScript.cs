/*
 * Fills a popup from one net map node's fields, places it and shows or hides it, and gates its
 * buttons. Setup must run before EnableDisableButtons, because that method reads the node Setup
 * stored.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The node popup on the net map: what the node is, and its play and cancel buttons.
/// </summary>
public class LevelInfoPopupScript : MonoBehaviour {
    [SerializeField] private TMP_Text _title;
    [SerializeField] private TMP_Text _subtitle;
    [SerializeField] private TMP_Text _description;
    [SerializeField] private TMP_Text _reward;
    [SerializeField] private TMP_Text _securityLevel;
    [SerializeField] private TMP_Text _company;
    [SerializeField] private TMP_Text _status;
    [SerializeField] private Button _playButton;
    [SerializeField] private Button _cancelButton;

    private NetMapNodeScript _node;

    public void Setup(NetMapNodeScript node, bool afterMatch) {
        _node = node;
        // A null or empty display name falls back to the level's internal name.
        _title.text = string.IsNullOrEmpty(node.levelDisplayName) ? node.levelName : node.levelDisplayName;
        _subtitle.text = node.subtitle;
        _description.text = node.description;
        // Only battle nodes show a reward; other node types get an empty line.
        _reward.text = node.nodeType == NodeType.Battle ? "reward: " + node.reward : "";
        _securityLevel.text = "security level " + node.securityLevel;
        _company.text = node.company != null ? node.company.displayName : "";
        // BEATEN shows only when the popup opens after a match on a beaten node, so a beaten node
        // opened from the map shows no status.
        _status.text = afterMatch && node.nodeState == NodeState.Beaten ? "BEATEN" : "";
    }

    public void Show(int x, int y) {
        gameObject.SetActive(true);
        // x and y are used directly as the world position, with z at zero.
        transform.position = new Vector3(x, y, 0);
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    /// <summary>A locked node can be played only in dev mode.</summary>
    public void EnableDisableButtons(bool state) {
        // A false state disables both buttons whatever the node's state; a true state enables play
        // on any node that is not locked.
        _playButton.interactable = state && (_node.nodeState != NodeState.Locked || StaticInstance<TopLevelGameManager>.Instance.IsDevModeEnabled());
        _cancelButton.interactable = state;
    }
}
