/*
 * Relays dialogue start and end to the map manager; when a conversation ends it also plays a ping
 * and hides the skip button.
 */
using UnityEngine;

public class MyDialogueEventsHelper : MonoBehaviour {

    void OnConversationEnd(Transform actor) {
        StaticInstance<NetMapManager>.Instance.OnConversationEnded();
        StaticInstance<SoundManager>.Instance.PlaySound(StaticInstance<SoundManager>.Instance.ping);
        StaticInstance<TopLevelGameManager>.Instance.ShowDialogSkipButton(false);
    }
    void OnConversationStart(Transform actor) {
        StaticInstance<NetMapManager>.Instance.OnConversationStarted();
    }
}
