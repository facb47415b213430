/*
 * Row that edits one relation of a module: its type and the module it points to. SetData fills the
 * type dropdown and a module dropdown whose options come from the caller. In that dropdown, option
 * 0 stands for no module and option n for the n-th entry of the module list. OnChange maps the
 * choice back to a module id and stores it through Relation.Save.
 */
using Models;
using PanelScripts;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ItemsScripts
{
    public class ModuleRelation : BasicItem
    {
        public RelationObject relationObject;
        public GameObject relationTypeGameObject;
        public GameObject moduleListGameObject;
        private List<ModuleObject> _moduleObjects;

        public void SetData(RelationObject newRelationObject, int moduleId, List<Dropdown.OptionData> dropdownModuleList, List<ModuleObject> moduleObjects)
        {
            relationObject = newRelationObject;
            _moduleObjects = moduleObjects;
            int currentModuleIndex = GetIndexOfModule(relationObject.aimModuleId);
            int typeValue = (int)relationObject.type;

            relationTypeGameObject.GetComponent<Dropdown>().value = typeValue;

            Dropdown moduleDropdown = moduleListGameObject.GetComponent<Dropdown>();
            moduleDropdown.options = dropdownModuleList;
            moduleDropdown.value = currentModuleIndex;
        }

        /// <summary>
        /// Returns the 1-based position of moduleId in _moduleObjects, matching the dropdown
        /// offset, or 0 when nothing matches. For example, ids [4, 7] and moduleId 7 give 2.
        /// </summary>
        private int GetIndexOfModule(int moduleId)
        {
            int index = 0;
            int indexOfModule = 0;
            _moduleObjects.ForEach(t =>
            {
                index ++;
                if (t.id == moduleId) {
                    indexOfModule = index;
                }
            });
            return indexOfModule;
        }

        public void OnChange()
        {
            relationObject.type = (Relation.TypeEnum)relationTypeGameObject.GetComponent<Dropdown>().value;
            int moduleDropdownValue = moduleListGameObject.GetComponent<Dropdown>().value;
            // Dropdown value 0 means no target and gives id 0. In that case the changed fields
            // stay on the object, but nothing is saved.
            int selectId = (moduleDropdownValue > 0) ? _moduleObjects[moduleDropdownValue - 1].id : 0;
            relationObject.aimModuleId = selectId;
            if (selectId == 0) {
                return;
            }
            RelationObject oldRelationObject = Relation.Find(relationObject.id);
            // When the chosen target is the stored row's own module_id, the row is saved only if
            // the chosen type differs from the inverse of the stored type. For example, stored
            // BelongsTo shows as HasMany, so choosing HasMany again writes nothing.
            if (relationObject.aimModuleId == oldRelationObject.moduleId) {
                if (Relation.InversionTypeEnum(oldRelationObject.type) != relationObject.type) {
                    Relation.Save(relationObject);
                }
            } else {
                Relation.Save(relationObject);
            }
        }

        public void OnDeleteClick()
        {
            Relation.Delete(relationObject);
            Destroy(gameObject);
        }
    }
}
