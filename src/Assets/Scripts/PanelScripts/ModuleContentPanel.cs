/*
 * Editor panel for one module that shows its name, description, relations and fields, and saves
 * edits through the Module model. Callers call New(projectId) to create a module or
 * UpdateSetDataBool(module) to load one. Both only set flags, and Update acts on them on a later
 * frame, after Start has resolved cutPanelScript. Relation and field rows are instantiated from
 * prefabs into their boxes. Exit and a confirmed delete both destroy this panel and reopen the
 * project content panel, filled with the module's project.
 */
using System.Collections.Generic;
using Models;
using UnityEngine;
using UnityEngine.UI;

namespace PanelScripts
{
    public class ModuleContentPanel : Panel
    {
        private ModuleObject _moduleObject;
        public GameObject nameInput;
        public GameObject descriptionInput;
        public GameObject moduleRelation;
        public GameObject moduleRelationsBox;

        public List<RelationObject> moduleRelations;

        public GameObject moduleField;
        public GameObject moduleFieldBox;

        public List<Dropdown.OptionData> dropdownModuleList;
        private List<ModuleObject> _moduleObjects;

        private bool _deleteWindowShow;

        private bool _createNewModuleBool;

        private bool _setDataBool;

        private int _projectId;

        public void Start()
        {
            InitPanel();
        }

        /// <summary>
        /// Both flags are set here. Update creates the module on one frame and fills the inputs on
        /// the next, because the else-if keeps SetData from running in the same frame.
        /// </summary>
        public void New(int projectId)
        {
            _projectId = projectId;
            _createNewModuleBool = true;
            _setDataBool = true;
        }

        public void UpdateSetDataBool(ModuleObject moduleObject)
        {
            _moduleObject = moduleObject;
            _setDataBool = true;
        }

        public void Update()
        {
            if (_createNewModuleBool)
            {
                _moduleObject = Module.New(_projectId);
                _createNewModuleBool = false;
            }
            else if (_setDataBool)
            {
                SetData();
                _setDataBool = false;
            }
        }

        private void SetData()
        {
            nameInput.GetComponent<InputField>().text = _moduleObject.name;
            descriptionInput.GetComponent<InputField>().text = _moduleObject.description;

            // Index 0 is a placeholder entry, so dropdown option i+1 corresponds to
            // _moduleObjects[i].
            dropdownModuleList = new List<Dropdown.OptionData> {new Dropdown.OptionData {text = "choose module"}};

            _moduleObjects = Project.GetModuleList(_moduleObject.projectId);
            _moduleObjects.ForEach(t =>
            {
                dropdownModuleList.Add(new Dropdown.OptionData {text = t.name});
            });


            moduleRelations = Module.GetRelations(_moduleObject.id);
            moduleRelations.ForEach(relationObject =>
            {
                // Each relation row gets the current module id plus the shared option and module
                // lists, so it can offer the project's modules as targets.
                var objInstantiate = Instantiate(moduleRelation, Vector3.up, Quaternion.identity, moduleRelationsBox.transform);
                objInstantiate.GetComponent<ItemsScripts.ModuleRelation>().SetData(relationObject, _moduleObject.id, dropdownModuleList, _moduleObjects);
            });


            Module.GetFields(_moduleObject.id).ForEach(fo =>
            {
                var objInstantiate = Instantiate(moduleField, Vector3.up, Quaternion.identity, moduleFieldBox.transform);
                objInstantiate.GetComponent<ItemsScripts.ModuleField>().SetData(fo);
            });
        }

        /// <summary>
        /// Writes both inputs into the module and saves it on every change event, so there is no
        /// separate save step.
        /// </summary>
        public void OnChange()
        {
            _moduleObject.name = nameInput.GetComponent<InputField>().text;
            _moduleObject.description = descriptionInput.GetComponent<InputField>().text;
            Module.Save(_moduleObject);
        }

        public void OnNewRelationClick()
        {
            // New rows reuse the dropdown lists built in SetData, so these buttons expect SetData
            // to have run already.
            var relationObject = Relation.New(_moduleObject.id, _moduleObject.projectId);

            var objInstantiate = Instantiate(moduleRelation, Vector3.up, Quaternion.identity, moduleRelationsBox.transform);
            objInstantiate.GetComponent<ItemsScripts.ModuleRelation>().SetData(relationObject, _moduleObject.id, dropdownModuleList, _moduleObjects);
        }

        public void OnNewFieldClick()
        {
            var field = Field.New(_moduleObject.id);

            var objInstantiate = Instantiate(moduleField, Vector3.up, Quaternion.identity, moduleFieldBox.transform);
            objInstantiate.GetComponent<ItemsScripts.ModuleField>().SetData(field);
        }

        public void OnExitClick()
        {
            // CutAndRelease destroys this panel, so the next module that is opened gets a newly
            // instantiated panel.
            var gameObject = cutPanelScript.CutAndRelease(cutPanelScript.projectContentPanel);
            var projectObject = Project.Find(_moduleObject.projectId);
            gameObject.GetComponent<ProjectContentPanel>().SetData(projectObject);
        }

        public void OnDeleteClick()
        {
            _deleteWindowShow = true;
        }


        private void OnGUI()
        {
            InitGui();

            // Sets the shared GUI skin's window height; InitGui also reapplies the custom font to
            // labels and buttons on every OnGUI pass.
            GUI.skin.window.fixedHeight = 120;
            if (_deleteWindowShow)
            {
                // Uses window id 0 in a fixed rectangle; DeleteWindow is called back to draw the
                // contents for as long as _deleteWindowShow stays true.
                GUI.Window(0, new Rect(312, 300, 400, 120), DeleteWindow, "");
            }
        }

        private void DeleteWindow(int windowId)
        {
            GUI.Label(new Rect(20, 20, 360, 40), "Delete " + _moduleObject.name + " ?");
            if (GUI.Button(new Rect(10, 70, 150, 40), "No")) _deleteWindowShow = false;
            if (GUI.Button(new Rect(240, 70, 150, 40), "Yes"))
            {
                // After the delete, the project id is still read from the in-memory module object
                // to find the project to show.
                Module.Delete(_moduleObject);

                cutPanelScript.CutAndRelease(cutPanelScript.projectContentPanel)
                    .GetComponent<ProjectContentPanel>()
                    .SetData(Project.Find(_moduleObject.projectId));
            }

            // A drag rectangle larger than any window makes the whole window draggable.
            GUI.DragWindow(new Rect(0, 0, 10000, 10000));
        }
    }
}
