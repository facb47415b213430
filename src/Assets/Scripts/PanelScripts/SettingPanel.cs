/*
 * Edits the application settings: author name, program language, module relation type, and a list
 * of default fields shown as DefaultField boxes. The data is loaded once, on the first Update
 * after Start. Every edit changes the in-memory Setting and immediately writes all of it back
 * through SaveSetting, with the default fields serialized as JSON. Default fields are matched by
 * id, and maxId tracks the largest id seen so a new field gets the next one.
 */
using System.Collections.Generic;
using System.Linq;
using ItemsScripts;
using Models;
using UnityEngine;
using UnityEngine.UI;

namespace PanelScripts
{
    public class SettingPanel : Panel
    {
        public GameObject authorNameGameObject;
        public GameObject programLanguageGameObject;
        public GameObject moduleRelationTypeGameObject;
        public GameObject moduleFieldBoxGameObject;
        public GameObject defaultFieldBox;
        public List<GameObject> defaultFieldList;
        public int maxId;

        private Setting _setting;
        /// <summary>
        /// Set in Start and cleared once the first Update has loaded the data.
        /// </summary>
        private bool _setSettingDataBool;

        public void Start()
        {
            InitPanel();

            _setSettingDataBool = true;
        }

        public void Update()
        {
            if (_setSettingDataBool)
            {
                SetData();

                _setSettingDataBool = false;
                
                // Makes the layout recompute at once, after the field boxes were added.
                LayoutRebuilder.ForceRebuildLayoutImmediate(gameObject.GetComponent<RectTransform>());
            }
        }

        private void SetData()
        {
            _setting = Setting.Get();
            
            // A null author name is shown as empty text.
            authorNameGameObject.GetComponent<InputField>().text = _setting.authorName ?? "";

            // The dropdown index is the enum's integer value, so option order must match the enum.
            programLanguageGameObject.GetComponent<Dropdown>().value = (int) _setting.programLanguage;
            
            moduleRelationTypeGameObject.GetComponent<Dropdown>().value = (int) _setting.moduleRelationType;

            foreach (FieldObject setDefaultField in _setting.defaultFields)
            {
                GameObject fieldBoxGameObject = Instantiate(moduleFieldBoxGameObject, Vector3.up, Quaternion.identity);
                
                fieldBoxGameObject.transform.SetParent(defaultFieldBox.transform, false); //放入指定物体

                defaultFieldList.Add(fieldBoxGameObject.GetComponent<DefaultField>().SetValue(setDefaultField));

                // Example: ids 2, 5 and 3 leave maxId at 5 (if it started lower), so the next new
                // field gets 6.
                if (maxId < setDefaultField.id)
                {
	                maxId = setDefaultField.id;
                }
            }
        }

        public void OnExitClick()
        {
            cutPanelScript.Cut(cutPanelScript.menuPanel);
        }

        /// <summary>
        /// Updates every default field with the given id, then saves. An unknown id changes nothing
        /// but still saves.
        /// </summary>
        public void UpdateModuleFieldName(int moduleFieldBoxId, string newName)
        {
            for (var i = 0; i < _setting.defaultFields.Length; i++)
            {
                if (_setting.defaultFields[i].id == moduleFieldBoxId)
                {
                    _setting.defaultFields[i].name = newName;
                }
            }
            SaveSetting();
        }

        public void UpdateModuleFieldDescription(int moduleFieldBoxId, string newDescription)
        {
            for (var i = 0; i < _setting.defaultFields.Length; i++)
            {
                if (_setting.defaultFields[i].id == moduleFieldBoxId)
                {
                    _setting.defaultFields[i].description = newDescription;
                }
            }
            SaveSetting();
        }
        
        /// <summary>
        /// This overload, picked by the TypeEnum argument, sets the field's type.
        /// </summary>
        public void UpdateModuleFieldDescription(int moduleFieldBoxId, Field.TypeEnum newType)
        {
            for (var i = 0; i < _setting.defaultFields.Length; i++)
            {
                if (_setting.defaultFields[i].id == moduleFieldBoxId)
                {
                    _setting.defaultFields[i].type = newType;
                }
            }
            SaveSetting();
        }

        /// <summary>
        /// The foreach walks the array as it was when the loop began, so replacing
        /// _setting.defaultFields inside the loop does not disturb it, and each matching entry is
        /// removed.
        /// </summary>
        public void RemoveModuleFieldBox(int moduleFieldBoxId)
        {
            foreach (FieldObject defaultField in _setting.defaultFields)
            {
                if (defaultField.id == moduleFieldBoxId)
                {
                    List<FieldObject> list = _setting.defaultFields.ToList();
                    
                    list.Remove(defaultField);

                    _setting.defaultFields = list.ToArray();
                }
            }
            
            SaveSetting();
        }

        /// <summary>
        /// Writes the whole setting by inserting a settings row. The default fields go through
        /// FieldsObject because JsonUtility does not take a bare array.
        /// </summary>
        private void SaveSetting()
        {
            FieldsObject fieldsObject = new FieldsObject{fieldObjects = _setting.defaultFields};
            string defaultFieldsJsonString = JsonUtility.ToJson(fieldsObject);
            
                    
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                {"author_name", _setting.authorName},
                {"program_language", _setting.programLanguage.ToString()},
                {"module_relation_type", _setting.moduleRelationType.ToString()},
                {
                    "default_fields", defaultFieldsJsonString
                }
            };

            SqLiteHelp sqL = GetSqLiteHelp();
            
            sqL.Insert("settings", parameters);
            
            sqL.CloseSqlConnection();
        }

        public void OnProgramLanguageGameObjectChange()
        {
            // The dropdown index is cast straight to the enum, so both must list options in the
            // same order.
            int value = programLanguageGameObject.GetComponent<Dropdown>().value;
            
            _setting.programLanguage = (Setting.ProgramLanguageEnum) value;
            
            SaveSetting();
        }

        public void OnModuleRelationTypeGameObjectChange()
        {
            int value = moduleRelationTypeGameObject.GetComponent<Dropdown>().value;
            
            _setting.moduleRelationType = (Setting.ModuleRelationTypeEnum) value;
            
            SaveSetting();
        }

        public void OnAuthorNameGameObjectChange()
        {
            string value = authorNameGameObject.GetComponent<InputField>().text;
            
            _setting.authorName = value;
            
            SaveSetting();
        }

        /// <summary>
        /// Adds a box and an empty field with the next id. Nothing is saved here, so the field
        /// reaches the database on the next SaveSetting.
        /// </summary>
        public void OnCreateFieldClick()
        {
            GameObject fieldBoxGameObject = Instantiate(moduleFieldBoxGameObject, Vector3.up, Quaternion.identity);
                
            fieldBoxGameObject.transform.SetParent(defaultFieldBox.transform, false);

            
            maxId ++;
            
            var id = maxId;
            
            fieldBoxGameObject.GetComponent<DefaultField>().id = id;
            
            
            var list = _setting.defaultFields.ToList();
            
            list.Add(new FieldObject{id = maxId});
            
            _setting.defaultFields = list.ToArray();
        }
    }
}
