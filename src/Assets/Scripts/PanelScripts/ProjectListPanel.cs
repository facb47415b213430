/*
 * Lists all projects as buttons and starts new projects. RefreshProjectList reads the whole
 * projects table and closes the connection before touching the UI. It then destroys the old
 * buttons and creates one ProjectButton per record. A new project is created first and then handed
 * to the content panel.
 */
using System.Collections.Generic;
using ItemsScripts;
using UnityEngine;
using Project = Models.Project;

namespace PanelScripts
{
    public class ProjectListPanel: Panel
    {
	    public GameObject projectButtonGameObject;
	    public GameObject projectBoxGameObject;
	    public List<Models.ProjectObject> projectObjectList;

	    private void Start()
	    {
		    InitPanel();
	    }

	    public void RefreshProjectList()
	    {
		    var sqLiteHelp = GetSqLiteHelp();
		    
		    projectObjectList = Project.GetListFromSqLiteDataReader(sqLiteHelp.ReadFullTable("projects"));
		    
		    sqLiteHelp.CloseSqlConnection();
			
		    foreach (Transform o in projectBoxGameObject.transform)
		    {
			    Destroy(o.gameObject);
		    }
		    
		    foreach (Models.ProjectObject projectObject in projectObjectList)
		    {
			    GameObject instantiatedProjectGameObject = Instantiate(projectButtonGameObject, Vector3.up, Quaternion.identity);
			    
			    instantiatedProjectGameObject.transform.SetParent(projectBoxGameObject.transform, false); 
			    
			    instantiatedProjectGameObject.GetComponent<ProjectButton>().SetValue(projectObject);
		    }
	    }

	    public void OnExitClick()
	    {
		    // Goes back to the menu through CutAndRelease.
		    cutPanelScript.CutAndRelease(cutPanelScript.menuPanel);
	    }

	    public void OnNewProjectClick()
	    {
		    // Project.New creates the record. The panel then switches to the content panel and
		    // fills it with that project.
		    Models.ProjectObject project = Project.New();
            cutPanelScript.Cut(cutPanelScript.projectContentPanel).GetComponent<ProjectContentPanel>().SetData(project);
	    }
    }
}
