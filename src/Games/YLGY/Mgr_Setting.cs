/*
 * A manager whose Init does nothing and which declares no fields or other members.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Events;

namespace EvlaLio.Games.YLGY
{
    [Serializable]
    public class Mgr_Setting : MgrBase
    {
        #region 字段 + 属性

        #endregion

        #region 消息函数 + 方法

        public override void Init()
        {
        }

        #endregion
    }
}
