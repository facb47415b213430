/*
 * Main menu panel whose buttons switch to the project list or the settings panel through the
 * shared CutPanel.
 */
namespace PanelScripts
{
    public class MenuPanel : Panel
    {
        public void Start()
        {
            InitPanel();
        }

        public void OnProjectListClick()
        {
            cutPanelScript.Cut(cutPanelScript.projectListPanel);
        }

        public void OnSettingClick()
        {
            cutPanelScript.Cut(cutPanelScript.settingPanel);
        }
    }
}
