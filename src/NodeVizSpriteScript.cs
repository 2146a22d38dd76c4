/*
 * Chooses the node's sprite from a CompanySO by NodeState and interaction. Available and Locked
 * share the available sprite family, Beaten uses the beaten family, and each family has selected
 * and hovered variants. Hidden deactivates the whole object, and OnChangeState is the method here
 * that activates it again.
 */
using UnityEngine;

public class NodeVizSpriteScript : MonoBehaviour
{
   [SerializeField]
   SpriteRenderer _sprite;

   public void OnChangeState(NodeState state, CompanySO company)
   {
      if (state == NodeState.Available || state == NodeState.Locked)
      {
         _sprite.enabled = true;
         _sprite.sprite = company.availableSprite;
         gameObject.SetActive(true);
      }

      if (state == NodeState.Beaten)
      {
         _sprite.enabled = true;
         _sprite.sprite = company.beatenSprite;
         gameObject.SetActive(true);
      }

      if (state == NodeState.Hidden)
      {
         gameObject.SetActive(false);
      }
   }

   /// <summary>
   /// Selection also re-enables the renderer; for Hidden no branch matches, so the sprite stays as
   /// it was.
   /// </summary>
   public void OnSelected(NodeState state, CompanySO company)
   {
      if (state == NodeState.Available || state == NodeState.Locked)
      {
         _sprite.enabled = true;
         _sprite.sprite = company.availableSelectedSprite;
      }

      if (state == NodeState.Beaten)
      {
         _sprite.enabled = true;
         _sprite.sprite = company.beatenSelectedSprite;
      }
   }

   public void OnUnselected(NodeState state, CompanySO company)
   {
      if (state == NodeState.Available || state == NodeState.Locked)
      {
         _sprite.sprite = company.availableSprite;
      }

      if (state == NodeState.Beaten)
      {
         _sprite.sprite = company.beatenSprite;
      }
   }

   /// <summary>
   /// Hover and unhover swap only the sprite; they neither enable the renderer nor change whether
   /// the object is active.
   /// </summary>
   public void OnHovered(NodeState state, CompanySO company)
   {
      if (state == NodeState.Available || state == NodeState.Locked)
      {
         _sprite.sprite = company.availableHoveredSprite;
      }

      if (state == NodeState.Beaten)
      {
         _sprite.sprite = company.beatenHoveredSprite;
      }
   }

   /// <summary>
   /// Sets the same base sprite as OnUnselected, so ending a hover on a selected node removes its
   /// selected look.
   /// </summary>
   public void OnUnhovered(NodeState state, CompanySO company)
   {
      if (state == NodeState.Available || state == NodeState.Locked)
      {
         _sprite.sprite = company.availableSprite;
      }

      if (state == NodeState.Beaten)
      {
         _sprite.sprite = company.beatenSprite;
      }
   }
}
