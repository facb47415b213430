/*
 * Button for one module in the link view. SetValue keeps the ModulePosition, loads its module with
 * Module.Find and shows the position's description. A click switches through the cached CutPanel
 * to the module content panel and hands it that module, so Start must have run InitItem first.
 */
using Models;
using PanelScripts;
using UnityEngine;
using UnityEngine.UI;

namespace ItemsScripts
{
    public class ModuleButton : BasicItem
    {
        public GameObject nameText;
        public ModulePosition modulePosition;
        public ModuleObject moduleObject;

        public void Start()
        {
            InitItem();
        }

        public void SetValue(ModulePosition setModulePosition)
        {
            modulePosition = setModulePosition;
            moduleObject = Module.Find(modulePosition.id);
            nameText.GetComponent<Text>().text = modulePosition.description;
        }

        public void OnButtonClick()
        {
            ModuleContentPanel moduleContentPanelScript = cutPanelScript.Cut(cutPanelScript.moduleContentPanel).GetComponent<ModuleContentPanel>();
            moduleContentPanelScript.UpdateSetDataBool(moduleObject);
        }
    }
}
