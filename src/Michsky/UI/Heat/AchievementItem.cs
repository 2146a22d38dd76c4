/*
 * Holds Inspector-assigned image, text and indicator references for one achievement entry, with no
 * behaviour of its own.
 */
namespace Michsky.UI.Heat
{
    using System.Collections.Generic;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class AchievementItem : MonoBehaviour
    {
        // Resources
        [Header("Default Resources")]
        public Image iconObj;

        public Image backgroundObj;
        public TextMeshProUGUI titleObj;
        public TextMeshProUGUI descriptionObj;
        public GameObject lockedIndicator;
        public GameObject unlockedIndicator;
        /// <summary>
        /// Starts empty, so loops over it do nothing until images are added.
        /// </summary>
        public List<Image> images = new List<Image>();
    }
}
