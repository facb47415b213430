/*
 * Base for panel scripts. InitPanel finds the "CutPanelScript" object and caches its CutPanel for
 * navigation, and InitGui sets the label and button font and size 24 for immediate-mode GUI.
 * GetSqLiteHelp opens a new database connection on each call.
 */
using UnityEngine;

namespace PanelScripts
{
    public class Panel : MonoBehaviour
    {
        public GameObject cutPanel;
        public CutPanel cutPanelScript;
        public Font customerFont;

        protected void InitPanel()
        {
            cutPanel = GameObject.Find("CutPanelScript");
            cutPanelScript = cutPanel.GetComponent<CutPanel>();
        }

        protected void InitGui()
        {
            GUI.skin.label.font = customerFont;
            GUI.skin.label.fontSize = 24;
            GUI.skin.button.font = customerFont;
            GUI.skin.button.fontSize = 24;
        }

        protected SqLiteHelp GetSqLiteHelp()
        {
            return new SqLiteHelp();
        }
    }
}
