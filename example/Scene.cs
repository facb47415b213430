/*
 * Builds in code the object tree that the program's scripts are given, along with the click and
 * change wiring that Host drives. Build resets Engine and creates the live roots Canvas,
 * InitDatabase and CutPanelScript. It then builds each prefab under the inactive Prefabs root,
 * fills its script's fields with named child controls or other prefabs, and finally hands the five
 * panel prefabs to CutPanel. Each control that should react gets a Wire naming a script method;
 * Host finds controls by that handler or by object name and calls Wire.Fire, which invokes the
 * method by reflection.
 */
using System;
using System.Collections.Generic;
using Bootstraps;
using ItemsScripts;
using Models;
using PanelScripts;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// A UI event as the Unity scene wires it: the script method that a button's click, or an input's change, calls.
    /// Instantiate copies it with its object, pointing at the clone's own script.
    /// </summary>
    public class Wire : MonoBehaviour
    {
        /// <summary>
        /// In Build this is always a script on the prefab whose subtree holds this Wire, which is
        /// what lets a clone's wire reach the clone's script rather than the prefab's.
        /// </summary>
        public MonoBehaviour target;
        /// <summary>
        /// A public method name on target; for buttons it is also the object's name, and Host
        /// matches it for press and prints it in parentheses.
        /// </summary>
        public string handler;

        /// <summary>
        /// GetMethod with only a name finds public methods, and Invoke passes no arguments, so the
        /// handler must be public and parameterless; an exception thrown inside it arrives wrapped
        /// in TargetInvocationException, which Host.Do logs.
        /// </summary>
        public void Fire() => target.GetType().GetMethod(handler).Invoke(target, null);
    }

    /// <summary>
    /// The scene that Unity loads, built in code: a Canvas, CutPanelScript holding CutPanel, InitDatabase,
    /// and the prefabs under an inactive holder, outside the live scene.
    /// </summary>
    public static class Scene
    {
        public static void Build()
        {
            // Clears the previous scene's roots, pending destroys, OnGUI output and GUI press, so
            // a second Build starts from nothing.
            Engine.Reset();
            // Has no components: Host.Screen looks it up by name with GameObject.Find, which needs
            // it active, and prints its active children as panels.
            new GameObject("Canvas");
            // Roots are visited in creation order, so in the first frame InitDatabase's Start runs
            // before CutPanel's.
            new GameObject("InitDatabase").AddComponent<InitDatabase>();
            var cutPanel = new GameObject("CutPanelScript").AddComponent<CutPanel>();
            var prefabs = new GameObject("Prefabs");
            // Inactive, so every prefab below is out of activeInHierarchy: their scripts get no
            // Start, Update or OnGUI, and both Host's Find and GameObject.Find skip them.
            prefabs.SetActive(false);
            // Each prefab is itself active, and a clone copies activeSelf, so a clone is live once
            // it lands at the root or under an active parent.
            GameObject Prefab(string name) => Child(prefabs, name);

            var moduleField = Prefab("ModuleField");
            var moduleFieldScript = moduleField.AddComponent<ModuleField>();
            // Inputs are matched by object name across everything active: with two ModuleField
            // clones shown, type nameGameObject@2 X fills the second one met in hierarchy order,
            // and an active ProjectContentPanel's own nameGameObject counts too if it comes
            // earlier.
            moduleFieldScript.nameGameObject = Input(moduleField, "nameGameObject", moduleFieldScript, "OnChange");
            moduleFieldScript.descriptionGameObject = Input(moduleField, "descriptionGameObject", moduleFieldScript, "OnChange");
            // Options follow the order Enum.GetNames returns, and the dropdown's value is an index
            // into them; choose finds that index by option text.
            moduleFieldScript.typeGameObject = Choice(moduleField, "typeGameObject", Enum.GetNames(typeof(Field.TypeEnum)), moduleFieldScript, "OnChange");
            // Creates a child named OnDeleteClick; other prefabs have buttons of that name too, so
            // press OnDeleteClick@n counts across every active one.
            Button(moduleField, moduleFieldScript, "OnDeleteClick");

            var defaultField = Prefab("DefaultField");
            var defaultFieldScript = defaultField.AddComponent<DefaultField>();
            // Unlike ModuleField, each control here has its own handler.
            defaultFieldScript.nameGameObject = Input(defaultField, "nameGameObject", defaultFieldScript, "OnNameChange");
            defaultFieldScript.descriptionGameObject = Input(defaultField, "descriptionGameObject", defaultFieldScript, "OnDescriptionChange");
            defaultFieldScript.typeGameObject = Choice(defaultField, "typeGameObject", Enum.GetNames(typeof(Field.TypeEnum)), defaultFieldScript, "OnTypeChange");
            Button(defaultField, defaultFieldScript, "OnDeleteClick");

            var moduleRelation = Prefab("ModuleRelation");
            var moduleRelationScript = moduleRelation.AddComponent<ModuleRelation>();
            moduleRelationScript.relationTypeGameObject = Choice(moduleRelation, "relationTypeGameObject", Enum.GetNames(typeof(Relation.TypeEnum)), moduleRelationScript, "OnChange");
            // Starts with no options, so Host shows it as <> (value 0 is not below a count of 0),
            // and choose reports no option until something adds entries.
            moduleRelationScript.moduleListGameObject = Choice(moduleRelation, "moduleListGameObject", new string[0], moduleRelationScript, "OnChange");
            Button(moduleRelation, moduleRelationScript, "OnDeleteClick");

            var moduleButton = Prefab("ModuleButton");
            var moduleButtonScript = moduleButton.AddComponent<ModuleButton>();
            moduleButtonScript.nameText = Label(moduleButton, "nameText");
            // The Wire sits on the prefab root, not on a child, so the whole clone is the button;
            // Host prints (OnButtonClick) for it, then nameText's text one level deeper.
            Wire(moduleButton, moduleButtonScript, "OnButtonClick");

            var moduleLevelBox = Prefab("ModuleLevelBox");
            moduleLevelBox.AddComponent<ModuleLevelBox>();

            var moduleLinkBox = Prefab("ModuleLinkBox");
            var moduleLinkBoxScript = moduleLinkBox.AddComponent<ModuleLinkBox>();
            // References to other prefabs lie outside this subtree, so Instantiate leaves them
            // pointing at the original prefabs in every clone.
            moduleLinkBoxScript.moduleLevelBox = moduleLevelBox;
            moduleLinkBoxScript.moduleButton = moduleButton;
            // Instantiate builds a new generic list for each clone rather than sharing this one,
            // so each clone starts with its own empty list.
            moduleLinkBoxScript.moduleLevelBoxGameObjects = new List<GameObject>();

            var menuPanel = Prefab("MenuPanel");
            var menuPanelScript = menuPanel.AddComponent<MenuPanel>();
            Button(menuPanel, menuPanelScript, "OnProjectListClick");
            Button(menuPanel, menuPanelScript, "OnSettingClick");

            var projectContentPanel = Prefab("ProjectContentPanel");
            var projectContent = projectContentPanel.AddComponent<ProjectContentPanel>();
            projectContent.nameGameObject = Input(projectContentPanel, "nameGameObject", projectContent, "OnNameChanged");
            // No target or handler, so no Wire: choose buildDropdown only sets value, and
            // Host.Fire then calls nothing.
            projectContent.buildDropdown = Choice(projectContentPanel, "buildDropdown", Enum.GetNames(typeof(ProjectContentPanel.BuildEnum)), null, null);
            Button(projectContentPanel, projectContent, "OnExitClick");
            Button(projectContentPanel, projectContent, "OnDeleteClick");
            Button(projectContentPanel, projectContent, "OnCreateModuleClick");
            Button(projectContentPanel, projectContent, "OnBuildClick");
            // Created inactive, so its input and two buttons stay out of reach for type and press
            // until code activates it; clones copy that state.
            projectContent.srcInputPanel = Child(projectContentPanel, "srcInputPanel", false);
            projectContent.srcInputGameObject = Input(projectContent.srcInputPanel, "srcInputGameObject", projectContent, "OnSrcChanged");
            Button(projectContent.srcInputPanel, projectContent, "OnFullBuildClick");
            Button(projectContent.srcInputPanel, projectContent, "OnFullCancelClick");
            // Also inactive at first; the complete button inside is hidden separately, so showing
            // the panel alone does not show it.
            projectContent.buildMessagePanel = Child(projectContentPanel, "buildMessagePanel", false);
            projectContent.buildMessageBox = Child(projectContent.buildMessagePanel, "buildMessageBox");
            projectContent.buildMessageVertical = Child(projectContent.buildMessagePanel, "buildMessageVertical");
            projectContent.buildMessageVertical.AddComponent<Scrollbar>();
            // Button returns the wired child, so the script holds the very object it hides and
            // shows.
            projectContent.completeButtonGameObject = Button(projectContent.buildMessagePanel, projectContent, "OnCompleteClick");
            projectContent.completeButtonGameObject.SetActive(false);
            projectContent.moduleLinkBoxContainer = Child(projectContentPanel, "moduleLinkBoxContainer");
            projectContent.moduleLinkBox = moduleLinkBox;
            projectContent.moduleLevelBox = moduleLevelBox;
            projectContent.lineGameObject = Prefab("Line");
            // These four Labels sit directly under Prefabs, outside ProjectContentPanel, so clones
            // of the panel keep pointing at these originals.
            projectContent.infoTextGameObject = Label(prefabs, "InfoText");
            projectContent.warmTextGameObject = Label(prefabs, "WarmText");
            projectContent.successTextGameObject = Label(prefabs, "SuccessText");
            projectContent.dangerTextGameObject = Label(prefabs, "DangerText");
            projectContent.textObjects = new List<Build.Laravel.TextObject>();

            var projectButton = Prefab("ProjectButton");
            var projectButtonScript = projectButton.AddComponent<ProjectButton>();
            projectButtonScript.text = Label(projectButton, "text");
            projectButtonScript.projectContentGameObject = projectContentPanel;
            Wire(projectButton, projectButtonScript, "OnButtonClick");

            var projectListPanel = Prefab("ProjectListPanel");
            var projectList = projectListPanel.AddComponent<ProjectListPanel>();
            Button(projectListPanel, projectList, "OnExitClick");
            Button(projectListPanel, projectList, "OnNewProjectClick");
            // Lies inside the panel, so a clone's field is remapped to the clone's own box.
            projectList.projectBoxGameObject = Child(projectListPanel, "projectBoxGameObject");
            projectList.projectButtonGameObject = projectButton;

            var settingPanel = Prefab("SettingPanel");
            var setting = settingPanel.AddComponent<SettingPanel>();
            Button(settingPanel, setting, "OnExitClick");
            setting.authorNameGameObject = Input(settingPanel, "authorNameGameObject", setting, "OnAuthorNameGameObjectChange");
            setting.programLanguageGameObject = Choice(settingPanel, "programLanguageGameObject", Enum.GetNames(typeof(Setting.ProgramLanguageEnum)), setting, "OnProgramLanguageGameObjectChange");
            setting.moduleRelationTypeGameObject = Choice(settingPanel, "moduleRelationTypeGameObject", Enum.GetNames(typeof(Setting.ModuleRelationTypeEnum)), setting, "OnModuleRelationTypeGameObjectChange");
            Button(settingPanel, setting, "OnCreateFieldClick");
            setting.defaultFieldBox = Child(settingPanel, "defaultFieldBox");
            // Given the DefaultField prefab, the one built with a handler per control.
            setting.moduleFieldBoxGameObject = defaultField;
            setting.defaultFieldList = new List<GameObject>();

            var moduleContentPanel = Prefab("ModuleContentPanel");
            var moduleContent = moduleContentPanel.AddComponent<ModuleContentPanel>();
            Button(moduleContentPanel, moduleContent, "OnExitClick");
            Button(moduleContentPanel, moduleContent, "OnDeleteClick");
            moduleContent.nameInput = Input(moduleContentPanel, "nameInput", moduleContent, "OnChange");
            moduleContent.descriptionInput = Input(moduleContentPanel, "descriptionInput", moduleContent, "OnChange");
            Button(moduleContentPanel, moduleContent, "OnNewRelationClick");
            moduleContent.moduleRelationsBox = Child(moduleContentPanel, "moduleRelationsBox");
            Button(moduleContentPanel, moduleContent, "OnNewFieldClick");
            moduleContent.moduleFieldBox = Child(moduleContentPanel, "moduleFieldBox");
            moduleContent.moduleRelation = moduleRelation;
            moduleContent.moduleField = moduleField;

            // CutPanel receives the panel prefabs themselves, which stay inactive under Prefabs.
            cutPanel.menuPanel = menuPanel;
            cutPanel.projectListPanel = projectListPanel;
            cutPanel.settingPanel = settingPanel;
            cutPanel.projectContentPanel = projectContentPanel;
            cutPanel.moduleContentPanel = moduleContentPanel;
        }

        /// <summary>
        /// The constructor registers a scene root; SetParent then takes the object out of
        /// Engine.roots and adds it to parent's children. active sets only activeSelf, and whether
        /// the object runs also depends on every ancestor.
        /// </summary>
        private static GameObject Child(GameObject parent, string name, bool active = true)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            child.SetActive(active);
            return child;
        }

        private static GameObject Wire(GameObject gameObject, MonoBehaviour target, string handler)
        {
            // A null handler leaves the object without a Wire, so the control exists but nothing
            // reacts to it.
            if (handler == null) return gameObject;
            // Host's press skips Wires that share an object with an InputField or Dropdown, so an
            // input's handler is reachable only through type or choose.
            var wire = gameObject.AddComponent<Wire>();
            wire.target = target;
            wire.handler = handler;
            return gameObject;
        }

        /// <summary>
        /// The child is named after its handler, so the button's name and its press address are the
        /// same word.
        /// </summary>
        private static GameObject Button(GameObject parent, MonoBehaviour target, string handler) =>
            Wire(Child(parent, handler), target, handler);

        private static GameObject Label(GameObject parent, string name)
        {
            var label = Child(parent, name);
            // Text starts empty, so Host prints a blank line for it until a script sets it.
            label.AddComponent<Text>();
            return label;
        }

        private static GameObject Input(GameObject parent, string name, MonoBehaviour target, string handler)
        {
            var input = Child(parent, name);
            input.AddComponent<InputField>();
            return Wire(input, target, handler);
        }

        private static GameObject Choice(GameObject parent, string name, string[] options, MonoBehaviour target, string handler)
        {
            var choice = Child(parent, name);
            var dropdown = choice.AddComponent<Dropdown>();
            // Options are appended in order and value stays 0, so when there are options the first
            // one shows as chosen.
            foreach (var option in options) dropdown.options.Add(new Dropdown.OptionData { text = option });
            return Wire(choice, target, handler);
        }
    }
}
