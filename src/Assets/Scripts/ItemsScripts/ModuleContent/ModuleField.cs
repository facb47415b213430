/*
 * Row that edits one stored field of a module. SetData copies the FieldObject into two inputs and
 * a type dropdown. OnChange reads all three back into the same object and writes it at once with
 * Field.Save, so every edit is stored immediately. OnDeleteClick deletes the field before
 * destroying the row.
 */
using Models;
using UnityEngine;
using UnityEngine.UI;

namespace ItemsScripts
{
    public class ModuleField : BasicItem
    {
        public FieldObject fieldObject;
        public GameObject descriptionGameObject;
        public GameObject nameGameObject;
        public GameObject typeGameObject;

        public void Start()
        {
            InitItem();
        }

        public void SetData(FieldObject initFieldObject)
        {
            fieldObject = initFieldObject;
            descriptionGameObject.GetComponent<InputField>().text = fieldObject.description;
            nameGameObject.GetComponent<InputField>().text = fieldObject.name;
            typeGameObject.GetComponent<Dropdown>().value = (int)fieldObject.type;
        }

        public void OnChange()
        {
            fieldObject.description = descriptionGameObject.GetComponent<InputField>().text;
            fieldObject.name = nameGameObject.GetComponent<InputField>().text;
            // The dropdown index is cast straight to Field.TypeEnum, so the options must be listed
            // in enum order.
            fieldObject.type = (Field.TypeEnum)typeGameObject.GetComponent<Dropdown>().value;
            Field.Save(fieldObject);
        }

        public void OnDeleteClick()
        {
            Field.Delete(fieldObject);
            Destroy(gameObject);
        }
    }
}
