/*
 * Shows one sprite in a pooled bowl, set to the sprite's native size and then fitted, and
 * optionally moves the bowl to a world position.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EvlaLio.Games.YLGY
{
    public sealed class FruitBowl : MonoBehaviour
    {
        public ImageScaler img_icon;

        public FruitBowl SetUp(Sprite icon, Vector3? worldPos = null)
        {
            img_icon.image.sprite = icon;
            img_icon.SetNativeSize();
            img_icon.Fit();

            if (worldPos is not null)
            {
                transform.position = worldPos.Value;
            }
            return this;
        }
    }
}
