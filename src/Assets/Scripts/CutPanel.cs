/*
 * Swaps full-screen UI panels under the scene's "Canvas" so that one is visible at a time. Cut and
 * CutAndRelease hide the current panel, either keeping it cached or destroying it, and then call
 * Show. Show reactivates a cached clone whose name is the prefab name plus "(Clone)", or
 * instantiates a new one. Start must run first, because it creates the cache list and shows
 * menuPanel.
 */
using System.Collections.Generic;
using UnityEngine;

public class CutPanel : MonoBehaviour
{
    public GameObject menuPanel;
    [SerializeField] public GameObject projectListPanel;
    public GameObject settingPanel;
    [SerializeField] public GameObject projectContentPanel;
    [SerializeField] public GameObject moduleContentPanel;

    private GameObject _currentPanel;
    /// <summary>
    /// Clones created so far; lookups rely on Unity naming each instance after its prefab with
    /// "(Clone)" appended.
    /// </summary>
    private List<GameObject> _panelList;

    // Start is called before the first frame update
    private void Start()
    {
        _panelList = new List<GameObject>();
        Show(menuPanel);
    }

    private GameObject CreatePanel(GameObject panelGameObject)
    {
        var panel = Instantiate(panelGameObject, Vector3.up, Quaternion.identity);
        panel.SetActive(false);
        // Passing false for worldPositionStays keeps the prefab's local layout relative to the
        // canvas instead of its Vector3.up world position.
        panel.transform.SetParent(GameObject.Find("Canvas").transform, false);
        _panelList.Add(panel);
        return panel;
    }

    private GameObject Show(GameObject panel)
    {
        // Example: for prefab "MenuPanel", a cached instance named "MenuPanel(Clone)" is
        // reactivated instead of being duplicated.
        foreach (var p in _panelList)
            if (p.name == panel.name + "(Clone)")
            {
                SetActiveTrue(p);
                return p;
            }

        var newPanel = CreatePanel(panel);
        SetActiveTrue(newPanel);
        return newPanel;
    }

    private void SetActiveTrue(GameObject panel)
    {
        panel.SetActive(true);
        _currentPanel = panel;
        // The project list clone is refreshed each time it is shown, so it reflects changes made
        // in other panels.
        if (panel.name == "ProjectListPanel(Clone)")
        {
            panel.GetComponent<PanelScripts.ProjectListPanel>().RefreshProjectList();
        }
    }

    private void Hidden(GameObject panel)
    {
        panel.SetActive(false);
        if (_currentPanel == panel) _currentPanel = null;
    }

    private void HiddenAndRelease(GameObject panel)
    {
        panel.SetActive(false);
        _panelList.Remove(panel);
        if (_currentPanel == panel) _currentPanel = null;
        // Removing the panel from _panelList before Destroy means the next Show of this prefab
        // builds a fresh instance.
        Destroy(panel);
    }

    public GameObject Cut(GameObject panel)
    {
        if (_currentPanel != null)
        {
            Hidden(_currentPanel);
        }

        return Show(panel);
    }

    public GameObject CutAndRelease(GameObject panel)
    {
        if (_currentPanel != null)
        {
            HiddenAndRelease(_currentPanel);
        }

        return Show(panel);
    }
}
