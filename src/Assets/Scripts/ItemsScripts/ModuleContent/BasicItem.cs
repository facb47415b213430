/*
 * Base for UI item scripts: InitItem caches the scene object named CutPanelScript and its
 * CutPanel, and FindTransform finds an instantiated panel under Canvas by its clone name.
 */
using UnityEngine;

namespace ItemsScripts
{
    public class BasicItem : MonoBehaviour
    {
        public GameObject cutPanel;
        public CutPanel cutPanelScript;

        protected void InitItem()
        {
            cutPanel = GameObject.Find("CutPanelScript");
            cutPanelScript = cutPanel.GetComponent<CutPanel>();
        }

        protected Transform FindTransform(string transformPath)
        {
            return GameObject.Find("Canvas").transform.Find(transformPath + "(Clone)");
        }
    }
}
