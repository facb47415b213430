/*
 * Button for one project. SetValue shows the project name and keeps the ProjectObject. A click
 * switches through CutPanel to the project content object and passes the project to its
 * ProjectContentPanel.SetData.
 */
using Models;
using PanelScripts;
using UnityEngine;
using UnityEngine.UI;

namespace ItemsScripts
{
    public class ProjectButton : BasicItem
    {
        public ProjectObject projectObject;
        public GameObject text;
        public GameObject projectContentGameObject;

        public void Start()
        {
            InitItem();
        }

        public void SetValue(ProjectObject initProjectObject)
        {
            text.GetComponent<Text>().text = initProjectObject.name;
            projectObject = initProjectObject;
        }

        public void OnButtonClick()
        {
            cutPanelScript.Cut(projectContentGameObject).GetComponent<ProjectContentPanel>().SetData(projectObject);
        }
    }
}
