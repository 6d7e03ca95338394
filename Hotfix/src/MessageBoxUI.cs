using UnityEngine;
using UnityEngine.UI;

namespace Hotfix
{
    /// <summary>
    /// 提示框: Show puts the message in its Text and opens the panel; its CloseBtn closes it.
    /// </summary>
    public class MessageBoxUI : AnimateUIBase
    {
        public static MessageBoxUI Inst;
        private Text msgText;

        protected override void _Start()
        {
            msgText = transform.Find("Text").GetComponent<Text>();
        }

        public static void Show(string msg)
        {
            // Like Main.OpenUI, a panel that has not finished initialising is not opened.
            if (!Inst.inited) return;
            Inst.msgText.text = msg;
            Inst.ShowPanel();
        }
    }
}
