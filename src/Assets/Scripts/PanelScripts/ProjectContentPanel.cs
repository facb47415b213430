/*
 * Shows one project: its name, a build-mode dropdown, and its modules as buttons grouped into
 * boxes and levels, with lines drawn between related modules. SetData must run before the panel's
 * Update, because it creates the lists Update reads. GetLevelBox derives each module's group and
 * level from the relations table, and Update redraws the connecting lines every frame. A build
 * runs Main.StartBuild on a background thread that only sets flags. Update then does the Unity
 * work for those flags on the main thread and turns queued TextObject entries into message lines.
 */
using System.Collections.Generic;
using System.Threading;
using Build.Laravel;
using ItemsScripts;
using Models;
using UnityEngine;
using UnityEngine.UI;
using Project = Models.Project;

namespace PanelScripts
{
	public class ProjectContentPanel : Panel
	{
		public int id;
		public ProjectObject projectObject;
		/// <summary>
		/// The dropdown's int value is cast to and from this enum, so option order and member order
		/// must match.
		/// </summary>
		public enum BuildEnum
		{
			FullBuild,
			IncrementBuild
		}
		
		public GameObject nameGameObject;
		private bool _deleteWindowShow;
		public GameObject moduleLinkBox;
		public GameObject moduleLinkBoxContainer;
		public GameObject moduleLevelBox;
		public GameObject lineGameObject;
		private List<GameObject> _linkGameObjects;
		private List<GameObject> _moduleButtons;
		/// <summary>
		/// One entry per drawn relation line. SetData rebuilds this list and Update walks it every
		/// frame.
		/// </summary>
		private List<LinePosition> _linePositions;
		public GameObject buildDropdown;
		public GameObject srcInputPanel;
		public GameObject srcInputGameObject;
		public GameObject buildMessagePanel;
		public GameObject buildMessageBox;
		/// <summary>
		/// Messages waiting to be shown. Update turns each into a text object and empties the list.
		/// </summary>
		public List<TextObject> textObjects;
		public GameObject completeButtonGameObject;
		/// <summary>
		/// This flag and _srcInputPanelBool are set on the build thread and consumed in Update,
		/// because Unity objects may only be touched from the main thread.
		/// </summary>
		private bool _completeShowBool;
		private bool _srcInputPanelBool;
		public GameObject buildMessageVertical;
		private Scrollbar _buildMessageVerticalScrollbar;
		/// <summary>
		/// Builder for the current run. Each StartBuild replaces it, and Update uses it for
		/// SaveBuild.
		/// </summary>
		private Main _build;

		public GameObject infoTextGameObject;
		public GameObject warmTextGameObject;
		public GameObject successTextGameObject;
		public GameObject dangerTextGameObject;

		public void Start()
		{
			InitPanel();
			
			_buildMessageVerticalScrollbar = buildMessageVertical.GetComponent<Scrollbar>();
			textObjects = new List<TextObject>();
		}

		/// <summary>
		/// Destroys the previous project's boxes and resets the lists, then rebuilds the buttons
		/// and lines for initProjectObject.
		/// </summary>
		public void SetData(ProjectObject initProjectObject)
		{
			foreach (Transform o in moduleLinkBoxContainer.transform)
			{
				Destroy(o.gameObject);
			}

			_linkGameObjects = new List<GameObject>();
			_moduleButtons = new List<GameObject>();
			_linePositions = new List<LinePosition>();
			
			projectObject = initProjectObject;
			id = projectObject.id;
			nameGameObject.GetComponent<InputField>().text = projectObject.name;

			// An empty source path preselects full build; any path preselects incremental.
			if (string.IsNullOrEmpty((projectObject.src)))
			{
				buildDropdown.GetComponent<Dropdown>().value = (int) BuildEnum.FullBuild;
			}
			else
			{
				buildDropdown.GetComponent<Dropdown>().value = (int) BuildEnum.IncrementBuild;
			}

			// Each module button goes into the box of its group (link); the box is created the
			// first time that group is seen.
			foreach (ModulePosition modulePosition in GetLevelBox())
			{
				GameObject gameObject = GetLinkGameObject(modulePosition.link).GetComponent<ModuleLinkBox>().PutModuleButton(modulePosition);
				_moduleButtons.Add(gameObject);
			}
			
			SqLiteHelp sqL = new SqLiteHelp();
			// Only relations with a target module get a line. Both ends are looked up by module id
			// among the buttons placed just above.
			foreach (RelationObject relationObject in Relation.GetListFromSqLiteDataReader(sqL.ReadSpecificData("relations", "project_id", projectObject.id.ToString()), 0))
			{
				if (relationObject.aimModuleId != 0)
				{
					_linePositions.Add(new LinePosition
							    {
								    StartGameObject =
									    _moduleButtons.Find(t =>
										    t.GetComponent<ModuleButton>().modulePosition.id ==
										    relationObject.moduleId),
								    EndGameObject =
									    _moduleButtons.Find(t =>
										    t.GetComponent<ModuleButton>().modulePosition.id ==
										    relationObject.aimModuleId),
								    Line =
									    Instantiate(
										    lineGameObject,
										    Vector3.up, Quaternion.identity,
										    moduleLinkBoxContainer.transform)
							    }
					);
				}
			}
			sqL.CloseSqlConnection();
		}

		/// <summary>
		/// Starts every module in its own group (link = its own id) at level 1, attaches modules
		/// through their relations, then shifts groups so that no level is below 1.
		/// </summary>
		private List<ModulePosition> GetLevelBox()
		{
			SqLiteHelp sqLiteHelp = new SqLiteHelp();
			List<ModuleObject> moduleObjects = Project.GetModuleList(projectObject.id);
			List<ModulePosition> modulePositions = new List<ModulePosition>();
			foreach (ModuleObject moduleObject in moduleObjects)
			{
				ModulePosition modulePosition = new ModulePosition
							{
								id = moduleObject.id,
								name = moduleObject.name,
								description = moduleObject.description,
								link = moduleObject.id,
								level = 1,
								independent = true
							};
				
				modulePositions.Add(modulePosition);
			}

			modulePositions.ForEach(mp =>
							{
								foreach (RelationObject relationObject in
									Relation.GetListFromSqLiteDataReader(sqLiteHelp.ReadSpecificData("relations", "module_id", mp.id.ToString()),mp.id))
								{
									ModulePosition aimRelationObject =
										modulePositions.Find(t => t.id == relationObject.aimModuleId);

									// Relations that point at a module not in this project are
									// skipped.
									if (aimRelationObject == null) continue;
									
									// A still-free mp joins the target's group, offset from the
									// target's level by GetLevelVariation. A target that was also
									// free is marked attached and keeps its level.
									if (mp.independent)
									{
										mp.independent = false;
										mp.link = aimRelationObject.link;
										mp.level = aimRelationObject.level + GetLevelVariation(relationObject.type);

										if (aimRelationObject.independent)
										{
											modulePositions.ForEach(t =>
																{
																	if (t.id == aimRelationObject.id)
																	{
																		t.independent = false;
																	}
																}
															);
										}
									}
									else if (aimRelationObject.independent)
									{
										modulePositions.ForEach(t =>
																{
																	if (t.id == aimRelationObject.id)
																	{
																		t.independent = false;
																		t.link = mp.link;
																		t.level = mp.level - GetLevelVariation(relationObject.type);
																	}
																}
											);
									}
								}
							}
			);
			sqLiteHelp.CloseSqlConnection();

			// Any group holding a level below 1 is raised as a whole until every level is at least
			// 1. Example: A HasMany B, with A processed first. A takes B's link and level 1 + (-1)
			// = 0, and the loop raises both, giving A = 1 and B = 2.
			ModulePosition addModulePosition = modulePositions.Find(t => t.level < 1);

			while (addModulePosition != null)
			{
				modulePositions.ForEach(t =>
				                        {
					                        if(t.link == addModulePosition.link)
					                        {
						                        t.level++;
					                        }
				                        }
				                        );
				
				addModulePosition = modulePositions.Find(t => t.level < 1);
			}
				
			return modulePositions;
		}

		/// <summary>
		/// Level offset of the relation's own module from its target: BelongsTo puts it one level
		/// higher, HasMany and HasOne one level lower, and every other type at the same level.
		/// </summary>
		private int GetLevelVariation(Relation.TypeEnum type)
		{
			switch (type)
			{
				case Relation.TypeEnum.BelongsTo:
					return +1;
				case Relation.TypeEnum.HasMany:
					return -1;
				case Relation.TypeEnum.BelongsToMany:
					return 0;
				case Relation.TypeEnum.HasOne:
					return -1;
				case Relation.TypeEnum.HasOneThrough:
					return 0;
				case Relation.TypeEnum.HasManyThrough:
					return 0;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Returns the box for a group, creating and registering it on first request so each link
		/// id gets a single box. The ! test is Unity's null-or-destroyed check.
		/// </summary>
		private GameObject GetLinkGameObject(int linkId)
		{
			GameObject linkGameObject = _linkGameObjects.Find(t => t.GetComponent<ModuleLinkBox>().id == linkId);

			if (!linkGameObject)
			{
				linkGameObject = Instantiate(moduleLinkBox, Vector3.up, Quaternion.identity);
				
				// Passing false keeps the prefab's local layout values instead of preserving its
				// world position.
				linkGameObject.transform.SetParent(moduleLinkBoxContainer.transform, false); 
				
				linkGameObject.GetComponent<ModuleLinkBox>().id = linkId;
				
				_linkGameObjects.Add(linkGameObject);
			}

			return linkGameObject;
		}

		public void OnExitClick()
		{
			cutPanelScript.CutAndRelease(cutPanelScript.projectListPanel);
		}

		/// <summary>
		/// Every edit is saved to the database immediately, as in OnSrcChanged.
		/// </summary>
		public void OnNameChanged()
		{
            projectObject.name = nameGameObject.GetComponent<InputField>().text;
            
            Project.Save(projectObject);
		}
		
		public void OnSrcChanged()
		{
            projectObject.src = srcInputGameObject.GetComponent<InputField>().text;
            
            Project.Save(projectObject);
		}
		public void OnDeleteClick()
		{
			_deleteWindowShow = true;
		}

		/// <summary>
		/// Immediate-mode GUI draws the delete confirmation while _deleteWindowShow is set.
		/// fixedHeight matches the 120-pixel window rect.
		/// </summary>
		private void OnGUI()
		{
			InitGui();
			
			GUI.skin.window.fixedHeight = 120;

			if (_deleteWindowShow)
			{
				GUI.Window(0, new Rect(312, 300, 400, 120), DeleteWindow, "");
			}
        }

        private void Update()
        {
	        // Lines follow the buttons' current positions each frame, so they track any layout
	        // change. If the start level is lower, the line runs from the start's right side
	        // (+125) to the end's left side (-125). Equal levels put both ends 135 to the right,
	        // and otherwise the offsets are mirrored.
	        _linePositions.ForEach(t =>
					                       {
						                       Vector3 s, a;
						                       int parseStartLevel = t.StartGameObject.GetComponent<ModuleButton>().modulePosition.level,
							                       parseEndLevel = t.EndGameObject.GetComponent<ModuleButton>().modulePosition.level;
						                       
						                       if (parseStartLevel < parseEndLevel)
						                       {
							                       s = t.StartGameObject.transform.position + new Vector3(125, 0);
							                       a = t.EndGameObject.transform.position + new Vector3(-125, 0);
						                       }
						                       else if(parseStartLevel == parseEndLevel)
						                       {
							                       s = t.StartGameObject.transform.position + new Vector3(135, 0);
							                       a = t.EndGameObject.transform.position + new Vector3(135, 0);
						                       }
						                       else
						                       {
							                       s = t.StartGameObject.transform.position + new Vector3(-125, 0);
							                       a = t.EndGameObject.transform.position + new Vector3(125, 0);
						                       }
        
						                       // The line rect is placed at s, rotated so its x
						                       // axis points at a, and stretched to the distance
						                       // with a fixed height of 25.
						                       t.Line.transform.position = s;
						                       
						                       var direction = (a - t.Line.transform.position).normalized;
						                       
						                       t.Line.transform.right = direction;
        
						                       t.Line.GetComponent<RectTransform>().sizeDelta = new Vector2((a - s).magnitude, 25);
					                       }
		                       );

			// Drains the queue: each message becomes an instance of the prefab for its type under
			// the message box, and the scrollbar is set to 0 after each one.
			while (textObjects.Count > 0)
			{
			var parseTextObject = textObjects[0];

			GameObject parseGameObject;
			
			switch (parseTextObject.typeEnum) {
				case TextObject.TypeEnum.Info:
					parseGameObject = infoTextGameObject;
				break;
				case TextObject.TypeEnum.Warm:
					parseGameObject = warmTextGameObject;
				break;
				case TextObject.TypeEnum.Success:
					parseGameObject = successTextGameObject;
					break;
				case TextObject.TypeEnum.Danger:
					parseGameObject = dangerTextGameObject;
					break;
				default:
					parseGameObject = infoTextGameObject;
				break;
			}

			GameObject vGameObject = Instantiate(parseGameObject, Vector3.up, Quaternion.identity, buildMessageBox.transform);
			
			vGameObject.GetComponent<Text>().text = parseTextObject.text;

			_buildMessageVerticalScrollbar.value = 0;
			
			textObjects.Remove(parseTextObject);
			}

			// SaveBuild runs here on the main thread, and clearing the flag makes it happen once
			// per finished build.
			if (_completeShowBool)
			{
				_build.SaveBuild();

				completeButtonGameObject.SetActive(true);

				_completeShowBool = false;
			}

			if (_srcInputPanelBool)
			{
				srcInputPanel.SetActive(true);

				_srcInputPanelBool = false;
			}
        }

        /// <summary>
        /// Yes deletes the project and returns to the list, while No only hides the window. The
        /// whole window area is draggable.
        /// </summary>
        private void DeleteWindow(int windowId)
		{
			GUI.Label(new Rect(20, 20, 360, 40), "Delete " + projectObject.name + " ?");

			if (GUI.Button(new Rect(10, 70, 150, 40), "No"))
			{
				_deleteWindowShow = false;
			}
							
			if (GUI.Button(new Rect(240, 70, 150, 40), "Yes"))
			{
				Project.Delete(projectObject);
					
				cutPanelScript.CutAndRelease(cutPanelScript.projectListPanel);
			}
							
			GUI.DragWindow(new Rect(0, 0, 10000, 10000));
		}

		/// <summary>
		/// Full build first shows srcInputPanel to take a source folder, and its confirm goes to
		/// OnFullBuildClick. Incremental build starts right away.
		/// </summary>
		public void OnBuildClick()
		{
            switch ((BuildEnum) buildDropdown.GetComponent<Dropdown>().value)
            {
	            case BuildEnum.FullBuild:
		            srcInputPanel.SetActive(true);
		            break;
	            case BuildEnum.IncrementBuild:
		            StartBuild(false);
		            break;
            }
		}

		public void OnFullBuildClick()
		{
			StartBuild(true);
		}

		/// <summary>
		/// Clears old messages, prepares a new Main for this project and runs the build on a
		/// separate thread so the UI keeps updating.
		/// </summary>
		private void StartBuild(bool fullBuild)
		{
			srcInputPanel.SetActive(false);

			buildMessagePanel.SetActive(true);
			
			foreach (Transform o in buildMessageBox.transform)
			{
				Destroy(o.gameObject);
			}
			
			_build = new Main();
			_build.Init(projectObject.id, fullBuild);

			var buildThread = new Thread(ThreadBuildProject);
			
			buildThread.Start();
		}
		
		/// <summary>
		/// Runs on the build thread, so it only sets flags for Update. Success and OsError both end
		/// with the complete button, and DirectoryError reopens the source input. Any other result
		/// sets nothing.
		/// </summary>
		private void ThreadBuildProject()
		{
			switch (_build.StartBuild())
			{
				case Main.ResponseStatusEnum.Success:
					_completeShowBool = true;
					break;
				case Main.ResponseStatusEnum.OsError:
					_completeShowBool = true;
					break;
				case Main.ResponseStatusEnum.DirectoryError:
					_srcInputPanelBool = true;
					break;
			}
		}

		public void OnFullCancelClick()
		{
			srcInputPanel.SetActive(false);

			buildMessagePanel.SetActive(false);
        }

        /// <summary>
        /// After a finished build, the dropdown switches to incremental for the next run.
        /// </summary>
        public void OnCompleteClick()
		{
			completeButtonGameObject.SetActive(false);
			
			buildMessagePanel.SetActive(false);

			buildDropdown.GetComponent<Dropdown>().value = (int)BuildEnum.IncrementBuild;
		}

		/// <summary>
		/// Switches to the module editor and starts a new module under this project.
		/// </summary>
		public void OnCreateModuleClick()
		{
			cutPanelScript.Cut(cutPanelScript.moduleContentPanel).GetComponent<ModuleContentPanel>().New(projectObject.id);
		}
	}

	/// <summary>
	/// Layout data for one module. link is the id of the group it belongs to and level its position
	/// within that group. independent stays true until a relation attaches the module to another
	/// one.
	/// </summary>
	[System.Serializable]
	public class ModulePosition
	{
		public int id;
		public string name;
		public string description;
		public int link;
		public int level;
		public bool independent;
	}
}
