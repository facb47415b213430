/*
 * Row in the settings panel that edits one default field. SetValue fills the name and description
 * inputs and the type dropdown from a FieldObject and keeps its id. Each change or delete handler
 * then looks up the SettingPanel clone under Canvas and reports the edit by that id, so the panel,
 * not this row, holds the field list. Dropdown index and Field.TypeEnum are cast to each other
 * directly, so the options must follow enum order.
 */
using Models;
using PanelScripts;
using UnityEngine;
using UnityEngine.UI;

namespace ItemsScripts
{
    public class DefaultField : BasicItem
    {
        public int id;
        public GameObject descriptionGameObject;
        public GameObject nameGameObject;
        public GameObject typeGameObject;

        public void Start()
        {
            InitItem();
        }

        /// <summary>
        /// Returns the row's own GameObject so a caller can place it right after filling it.
        /// </summary>
        public GameObject SetValue(FieldObject fieldObject)
        {
            id = fieldObject.id;
            descriptionGameObject.GetComponent<InputField>().text = fieldObject.description;
            nameGameObject.GetComponent<InputField>().text = fieldObject.name;
            typeGameObject.GetComponent<Dropdown>().value = (int)fieldObject.type;
            return gameObject;
        }

        /// <summary>
        /// The entry is removed from the SettingPanel while this row's id is still at hand, and
        /// only then is the row destroyed.
        /// </summary>
        public void OnDeleteClick()
        {
            Transform moduleContentTransform = FindTransform("SettingPanel");
            moduleContentTransform.GetComponent<SettingPanel>().RemoveModuleFieldBox(id);
            Destroy(gameObject);
        }

        public void OnDescriptionChange()
        {
            SettingPanel settingPanelScript = FindTransform("SettingPanel").GetComponent<SettingPanel>();
            string inputValue = descriptionGameObject.GetComponent<InputField>().text;
            settingPanelScript.UpdateModuleFieldDescription(id, inputValue);
        }

        public void OnNameChange()
        {
            SettingPanel settingPanelScript = FindTransform("SettingPanel").GetComponent<SettingPanel>();
            string inputValue = nameGameObject.GetComponent<InputField>().text;
            settingPanelScript.UpdateModuleFieldName(id, inputValue);
        }

        public void OnTypeChange()
        {
            SettingPanel settingPanelScript = FindTransform("SettingPanel").GetComponent<SettingPanel>();
            Field.TypeEnum inputValue = (Field.TypeEnum)typeGameObject.GetComponent<Dropdown>().value;
            settingPanelScript.UpdateModuleFieldDescription(id, inputValue);
        }
    }
}
