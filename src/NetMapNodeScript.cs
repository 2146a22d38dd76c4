/*
 * Represents one node on the net map, holding its level data, shop items and the nodes it unlocks.
 * It tracks a NodeState whose changes can spread to those unlocks, and it passes hover, click and
 * state changes to NetMapManager and to an optional NodeVizSpriteScript. Without a viz script it
 * falls back to moving and scaling its own transform. It also starts dialogue-system conversations
 * from its DialogueSystemTrigger components, choosing one by index, node state and convoState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EasyButtons;
using PixelCrushers.DialogueSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shop entry pairing a unit asset with its price; marked serializable so arrays of it show in the
/// inspector.
/// </summary>
[Serializable]
public class SerialShopItem
{
   public BaseUnitSO unit;
   public int price;
}

public class NetMapNodeScript : MonoBehaviour, IEquatable<NetMapNodeScript>
{
   public string notes;

   public TextAsset levelJSONTextAsset;

   public string levelName;
   public string levelDisplayName;
   public int securityLevel;
   public string subtitle;

   [TextArea]
   public string description;

   public CompanySO company;

   [SerializeField]
   GameObject _levelNameBoard;


   public int reward;
   public NodeType nodeType;
   public SerialShopItem[] shopItems;


   public NetMapNodeScript[] unlocks;

   [field: SerializeField]
   public NodeState nodeState { get; set; } = NodeState.Beaten;

   public ConvoState convoState;

   [Tooltip("Conversation to play during battle start")]
   [PixelCrushers.DialogueSystem.ConversationPopup(false, true)]
   public string duringBattleConvo = string.Empty;

   public bool isMasterShop;
   public bool isHovered;


   public int creditCount;

   [SerializeField]
   NodeVizSpriteScript _nodeVizScript;


   /// <summary>
   /// Nodes count as equal when their levelName strings match, so two nodes naming the same level
   /// are treated as the same node.
   /// </summary>
   public bool Equals(NetMapNodeScript other)
   {
      if (other == null)
      {
         return false;
      }

      return levelName.Equals(other.levelName);
   }

   [Button]
   public void CheckReachable()
   {
      bool r = StaticInstance<NetMapManager>.Instance.IsReachable(this);
      Debug.Log("is reachable: " + r);
   }

   void Start()
   {
      SetBillboardText();
   }

   public void SetBillboardText()
   {
      if (_levelNameBoard!=null)
      {
         _levelNameBoard.GetComponent<TMP_Text>().text = levelDisplayName;
      }
   }

   public void OnValidate()
   {
   }


   [Button]
   public void Unlock()
   {
      SetNodeState(NodeState.Available);
   }

   [Button]
   public void Lock()
   {
      SetNodeState(NodeState.Locked);
   }

   [Button]
   public void Beaten()
   {
      SetNodeState(NodeState.Beaten);
   }

   [Button]
   public void Hide()
   {
      SetNodeState(NodeState.Hidden);
   }

   void OnChangeNodeState(NodeState newState)
   {
      NodeState oldState = this.nodeState;
      // if new state is Beaten  >> unlock all unlocks
      //cannot be reverted back

      if (oldState == NodeState.Beaten && newState == NodeState.Available)
      {
         // Beaten to Available returns early, so a beaten node keeps its state, visuals and
         // unlocks unchanged.
         return;
      }

      // Only the Available-to-Beaten move opens the unlocks; setting Beaten from Locked or Hidden
      // changes this node alone.
      if (oldState == NodeState.Available && newState == NodeState.Beaten)
      {
         foreach (var unlock in unlocks)
         {
            unlock.SetNodeState(NodeState.Available);
         }
      }

      // Hiding spreads recursively through the unlocks, and each child applies its own transition
      // rules.
      if (newState == NodeState.Hidden)
      {
         foreach (var unlock in unlocks)
         {
             unlock.SetNodeState(NodeState.Hidden);
         }
      }

      // The state is stored last, so while the cascades above run, this node still reports its old
      // state.
      SetNodeStateSolo(newState);
   }

   /// <summary>
   /// Stores the state and refreshes this node's visuals only, with no cascade; when a viz script
   /// is present it receives the state and company.
   /// </summary>
   public void SetNodeStateSolo(NodeState newState)
   {
      this.nodeState = newState;
      if (_nodeVizScript == null)
      {
         SetMaterial(NetMapManager.GetMaterial(newState));
      }

      _nodeVizScript?.OnChangeState(newState, company);
   }

   public void Unselect()
   {
      SetMaterial(NetMapManager.GetMaterial(this.nodeState));
      _nodeVizScript?.OnUnselected(nodeState, company);
   }

   public void SetInteractable(bool toggle)
   {
      // GetComponentsInParent includes this object's own colliders as well as its ancestors', so
      // the toggle reaches all of them.
      var cs = GetComponentsInParent<Collider>();
      foreach (Collider c in cs)
      {
         c.enabled = toggle;
      }
   }

   Transform getParentTransform( )
   {
      return transform.parent;
   }

   Renderer[] getRenderer()
   {
      var meshList = new List<MeshRenderer>(GetComponentsInChildren<MeshRenderer>());
      // Renderers tagged NetMapNodeInfo are left out, so colour and material changes skip them.
      meshList.RemoveAll(a => a.gameObject.CompareTag("NetMapNodeInfo"));
      Renderer[] renderers = meshList.ToArray();
      return renderers;
   }


   public void TryRunBattleStartConversation()
   {
      // A new GameObject named after the conversation hosts the trigger, which is started with the
      // player actor.
      if (duringBattleConvo != string.Empty)
      {
         DialogueSystemTrigger convo = new GameObject(duringBattleConvo).AddComponent<DialogueSystemTrigger>();
         convo.conversation = duringBattleConvo;
         convo.TryStart(StaticInstance<TopLevelGameManager>.Instance.GetPlayerActor());
      }
   }


   public void RunConversation()
   {
      var triggers = GetComponents<DialogueSystemTrigger>();

      // With a second trigger on a node that is not Beaten, that trigger plays and convoState
      // becomes Dormant; otherwise the first DialogueSystemTrigger found plays, if there is one.
      if (triggers.Length > 1 && nodeState != NodeState.Beaten)
      {
         triggers[1].TryStart(StaticInstance<TopLevelGameManager>.Instance.GetPlayerActor());
         convoState = ConvoState.Dormant;
      }
      else
      {
         GetComponent<DialogueSystemTrigger>()?.TryStart(StaticInstance<TopLevelGameManager>.Instance.GetPlayerActor());
      }
   }

   public void RunShopVisitConversation( )
   {
      var triggers = GetComponents<DialogueSystemTrigger>();
      // The second trigger plays until it has been seen once, which marks convoState Viewed. Later
      // visits play the first trigger and show the skip button labelled "Close".
      if (triggers.Length > 1 && convoState != ConvoState.Viewed)
      {
         triggers[1].TryStart(StaticInstance<TopLevelGameManager>.Instance.GetPlayerActor());
         convoState = ConvoState.Viewed;
      }
      else
      {
         triggers[0].TryStart(StaticInstance<TopLevelGameManager>.Instance.GetPlayerActor());   
         StaticInstance<TopLevelGameManager>.Instance.ShowDialogSkipButton(true);
         StaticInstance<TopLevelGameManager>.Instance.SetDialogSkipButtonText("Close");


      }
   }

   public void RunShopExitConversation( )
   {
      var triggers = GetComponents<DialogueSystemTrigger>();
      // The third trigger is the exit conversation; with two or fewer triggers nothing plays.
      if (triggers.Length > 2)
      {
         triggers[2].TryStart(StaticInstance<TopLevelGameManager>.Instance.GetPlayerActor());

      }
   }

   public int GetConversationCount()
   {
      var triggers = GetComponents<DialogueSystemTrigger>();

      return triggers.Length;
   }


   private void OnMouseEnter()
   {
      // Entry is ignored while the pointer is over UI, so moving over an overlay does not hover
      // the node.
      if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
      {
         StaticInstance<NetMapManager>.Instance.OnNodeEntered(this);
         // The isHovered flag makes the 0.1 lift along transform.up and the 0.1 scale growth
         // happen once per hover, and Unhover undoes them exactly: scale 1 goes to 1.1 and back to
         // 1.
         if (!isHovered)
         {
            isHovered = true;
            if (_nodeVizScript != null)
            {
               _nodeVizScript.OnHovered(nodeState, company);
            }
            else
            {
               transform.position += transform.up * 0.1f;
               transform.localScale += Vector3.one * 0.1f;
            }
         }
      }
   }


   public void Unhover()
   {
      if (isHovered)
      {
         isHovered = false;
         if (_nodeVizScript != null)
         {
            _nodeVizScript.OnUnhovered(nodeState, company);
         }
         else
         {
            transform.position += transform.up * -0.1f;
            transform.localScale += Vector3.one * -0.1f;
         }
      }
   }
   private void OnMouseExit()
   {
      Unhover();
   }

   void OnMouseDown()
   {
      var pos = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
      pos.position = Input.mousePosition;
      // This reduces to x > 0, so clicks at the screen's left edge or beyond it are ignored.
      if (Input.mousePosition.x > 0 * Screen.width)
      {
         if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
         {
            StaticInstance<NetMapManager>.Instance.OnClickNode(this, getParentTransform());
            // Tints every non-info mesh renderer cyan to mark the node as selected.
            SetColor(Color.cyan);
            // A node without a viz script drops its hover lift first, so clearing isHovered
            // leaves nothing for a later Unhover to undo.
            if (_nodeVizScript == null)
            {
               Unhover();
            }
            // For nodes with a viz script, isHovered is cleared without calling Unhover, so the
            // viz receives OnSelected instead of OnUnhovered.
            isHovered = false;
            if (_nodeVizScript != null)
            {
               _nodeVizScript.OnSelected(nodeState, company);
            }
         }
      }
   }

   void OnMouseOver()
   {
      // Logs presses of the right mouse button while the pointer is over the node.
      if (Input.GetMouseButtonDown(1))
      {
         Debug.Log("onmouseover right click");
      }
   }

   public void SetColor(Color c)
   {
      Renderer[] renderers = getRenderer();
      foreach (var meshRenderer in renderers)
      {
         meshRenderer.material.color = c;
      }
   }

   public void SetMaterialColor(Material m, Color c)
   {
      Renderer[] renderers = getRenderer();
      foreach (var meshRenderer in renderers)
      {
         // Assigns the shared material first; reading .material then gives a per-renderer
         // instance, so the colour does not change the shared asset.
         meshRenderer.sharedMaterial = m;
         meshRenderer.material.color = c;
      }
   }

   public void SetMaterial(Material m)
   {
   }


   public void SetNodeState(NodeState state)
   {
      OnChangeNodeState(state);
   }


   /// <summary>
   /// Returns the assigned level asset, or null when none is set.
   /// </summary>
   public TextAsset GetLevelTextAsset()
   {
      if (levelJSONTextAsset != null)
      {
         return levelJSONTextAsset;
      }

      return null;
   }


   /// <summary>
   /// Builds a path from levelName, e.g. "Level1" gives "Assets/Resources/Levels/Level1.asset".
   /// </summary>
   string GetLevelAssetPath()
   {
      return "Assets/Resources/Levels/" + levelName + ".asset";
   }

   [Button]
   public void SetNodeLevelAssetFromPath()
   {
   }

   [Button]
   public void PlayDialog()
   {
      // convoState is saved and restored around RunConversation, so replaying from the editor
      // button leaves the node's conversation progress unchanged.
      ConvoState c = convoState;
      RunConversation();
      convoState = c;
   }
}
