// Stand-in for the Pixel Crushers Dialogue System: a trigger names a conversation; the conversation
// has no lines here, so TryStart starts it (OnConversationStart to the actor's object), it carries out
// the actions the scene gave it on the next frame, and ends (OnConversationEnd).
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
        /// <summary>What the conversation's lines do, set by the scene; carried out while it runs.</summary>
        public UnityEngine.Events.UnityEvent conversationActions = new UnityEngine.Events.UnityEvent();

        public void TryStart(Transform actor)
        {
            if (string.IsNullOrEmpty(conversation) || actor == null) return;
            started.Add(conversation);
            // The trigger is the other participant.
            actor.gameObject.SendMessage("OnConversationStart", transform);
            var runner = actor.GetComponent<MonoBehaviour>();
            if (runner != null) runner.StartCoroutine(End(actor, conversationActions));
        }

        static IEnumerator End(Transform actor, UnityEngine.Events.UnityEvent actions)
        {
            yield return null;
            actions.Invoke();
            if (actor != null) actor.gameObject.SendMessage("OnConversationEnd", actor);
        }
    }
}
