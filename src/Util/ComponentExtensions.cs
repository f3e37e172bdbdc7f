/*
 * Adds a To<T> cast for components; a mismatched component throws InvalidCastException instead of
 * giving null.
 */
using UnityEngine;

namespace EvlaLio.Util
{
    public static class ComponentExtensions
    {
        /// <summary>
        /// 转换为指定的组件类型
        /// </summary>
        public static T To<T>(this Component component) where T : Component
        {
            return (T)component;
        }
    }
}
