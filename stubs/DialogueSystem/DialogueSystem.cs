// Stand-in for the Pixel Crushers Dialogue System: a trigger names a conversation; the conversation
// has no lines here, so TryStart starts it (OnConversationStart to the actor's object) and it ends on
// the next frame (OnConversationEnd).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ConversationPopupAttribute : Attribute
    {
        public ConversationPopupAttribute(bool showReferenceDatabase, bool showFilter) { }
    }

    public class DialogueSystemTrigger : MonoBehaviour
    {
        [ConversationPopup(true, false)] public string conversation;
        /// <summary>Every conversation started, in order.</summary>
        public static readonly List<string> started = new List<string>();

        public void TryStart(Transform actor)
        {
            if (string.IsNullOrEmpty(conversation) || actor == null) return;
            started.Add(conversation);
            actor.gameObject.SendMessage("OnConversationStart", actor);
            var runner = actor.GetComponent<MonoBehaviour>();
            if (runner != null) runner.StartCoroutine(End(actor));
        }

        static IEnumerator End(Transform actor)
        {
            yield return null;
            if (actor != null) actor.gameObject.SendMessage("OnConversationEnd", actor);
        }
    }
}
