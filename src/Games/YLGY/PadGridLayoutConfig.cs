/*
 * Asset holding a list of pad positions that make up one grid layout.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EvlaLio.Games.YLGY
{
    [CreateAssetMenu(menuName = "EvlaLio/YLGY/创建Pad布局配置", fileName = "Pad布局配置")]
    public class PadGridLayoutConfig : ScriptableObject
    {
        public List<GamePadProxy> pads = new();
    }
}
