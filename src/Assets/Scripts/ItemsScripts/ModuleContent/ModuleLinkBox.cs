/*
 * Lays out module buttons by level. PutModuleButton creates level boxes on demand, then adds a
 * button to the box for the position's level.
 */
using Models;
using PanelScripts;
using System.Collections.Generic;
using UnityEngine;

namespace ItemsScripts
{
    public class ModuleLinkBox : MonoBehaviour
    {
        public int id;
        public int maxLevel;
        public GameObject moduleLevelBox;
        public GameObject moduleButton;
        public List<GameObject> moduleLevelBoxGameObjects;

        /// <summary>
        /// Boxes are added one level at a time until maxLevel reaches the requested level; e.g.
        /// maxLevel 1 and level 3 create boxes 2 and 3. A level at or below maxLevel creates none
        /// and must already have a box, since Find returns null otherwise.
        /// </summary>
        public GameObject PutModuleButton(ModulePosition modulePosition)
        {
            while (maxLevel < modulePosition.level) {
                maxLevel ++;
                GameObject temporaryLevelBox = Instantiate(moduleLevelBox, Vector3.up, Quaternion.identity);
                temporaryLevelBox.transform.SetParent(transform, false);
                temporaryLevelBox.GetComponent<ModuleLevelBox>().id = maxLevel;
                moduleLevelBoxGameObjects.Add(temporaryLevelBox);
            }
            GameObject existLevelBox = moduleLevelBoxGameObjects.Find(t => t.GetComponent<ModuleLevelBox>().id == modulePosition.level);
            GameObject temporaryModuleButton = Instantiate(moduleButton, Vector3.up, Quaternion.identity);
            temporaryModuleButton.transform.SetParent(existLevelBox.transform, false);
            temporaryModuleButton.GetComponent<ModuleButton>().SetValue(modulePosition);
            return temporaryModuleButton;
        }
    }
}
