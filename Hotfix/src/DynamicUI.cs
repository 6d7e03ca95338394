/*
 * Pairs a GameObject with a used flag; the constructor stores the object and leaves used false.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using Hotfix;

namespace Hotfix
{
    /// <summary>
    /// 空闲状态下ToDoNothingState()的动态UI池的数据结构元素
    /// </summary>
    public class DynamicUI
    {
        public GameObject main;
        public bool used;

        public DynamicUI(GameObject _gob)
        {
            main = _gob;
        }
    }
}
