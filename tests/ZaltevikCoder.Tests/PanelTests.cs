/*
 * Drives the scene through Ui with text commands (press, type, choose, gui and wait) and checks
 * the printed screen, the module map and the stored rows. Every test calls Ui.Start first, which
 * gives it a new temporary data folder. The fixed ids in Project.Find(1) and Module.GetFields(1)
 * therefore rely on the first row made in that test getting id 1. NewModule and NewRelation write
 * rows directly through the model classes, so a test can build a module graph before it opens the
 * project on screen.
 */
using System.IO;
using System.Linq;
using Models;
using Xunit;

namespace ZaltevikCoder.Tests
{
    /// <summary>Each job on the panels, driven through the example's scene as a user does.</summary>
    public class PanelTests
    {
        /// <summary>
        /// Assert.Single fails unless exactly one screen line starts with "== ", so every screen
        /// must name one open panel. Substring(3) cuts the marker off, so "== MenuPanel(Clone)"
        /// gives "MenuPanel(Clone)".
        /// </summary>
        private static string Panel(string screen) =>
            Assert.Single(screen.Split('\n'), line => line.StartsWith("== ")).Substring(3);

        /// <summary>
        /// The description is set to the name as well because the map's button texts show the
        /// description, as NewModuleGetsTheDefaultFieldsAndKeepsItsNameAndDescription shows. This
        /// lets Ui.Map assertions use the module name.
        /// </summary>
        private static ModuleObject NewModule(int projectId, string name)
        {
            var module = Module.New(projectId);
            module.name = name;
            module.description = name;
            Module.Save(module);
            return module;
        }

        private static void NewRelation(ModuleObject module, ModuleObject aim, Relation.TypeEnum type)
        {
            var relation = Relation.New(module.id, module.projectId);
            // A null aim is stored as id 0, which builds a relation that points at no module. This
            // is how the map test gets a module with no link.
            relation.aimModuleId = aim?.id ?? 0;
            relation.type = type;
            Relation.Save(relation);
        }

        [Fact]
        public void StartInitialisesTheDatabaseAndShowsTheMenu()
        {
            // Start returns the first screen. The default author name read back here shows that
            // starting the scene also seeded the settings table.
            var screen = Ui.Start();

            Assert.Equal("MenuPanel(Clone)", Panel(screen));
            Assert.Contains("(OnProjectListClick)", screen);
            Assert.Equal("please edit at ggt setting", Setting.Get().authorName);
        }

        [Fact]
        public void MenuGoesToTheProjectListAndSettingsAndBack()
        {
            Ui.Start();

            // Ui.Do returns the screen after its last command, so each line checks one hop, and
            // OnExitClick leads back to the menu from both panels.
            Assert.Equal("ProjectListPanel(Clone)", Panel(Ui.Do("press OnProjectListClick")));
            Assert.Equal("MenuPanel(Clone)", Panel(Ui.Do("press OnExitClick")));
            Assert.Equal("SettingPanel(Clone)", Panel(Ui.Do("press OnSettingClick")));
            Assert.Equal("MenuPanel(Clone)", Panel(Ui.Do("press OnExitClick")));
        }

        [Fact]
        public void ProjectListShowsSavedProjectsAndOpensOne()
        {
            Ui.Start();
            foreach (var name in new[] { "shop", "blog" })
            {
                var project = Project.New();
                project.name = name;
                Project.Save(project);
            }

            var screen = Ui.Do("press OnProjectListClick");
            // The six-space indent is how project rows print. shop was saved first, so its row
            // must come above blog's.
            Assert.True(screen.IndexOf("      shop\n") < screen.IndexOf("      blog\n"));
            Assert.Contains("      shop\n", screen);

            // The @2 suffix presses the second OnButtonClick on screen, which is blog's row given
            // the order checked above.
            screen = Ui.Do("press OnButtonClick@2");
            Assert.Equal("ProjectContentPanel(Clone)", Panel(screen));
            Assert.Contains("nameGameObject: [blog]", screen);
            // Opening a project must leave no handle on the database file open, just as the start
            // does.
            Assert.Equal(0, Ui.OpenDatabaseFiles());
        }

        [Fact]
        public void NewProjectIsCreatedShownAndListed()
        {
            Ui.Start();

            var screen = Ui.Do("press OnProjectListClick", "press OnNewProjectClick");
            Assert.Equal("ProjectContentPanel(Clone)", Panel(screen));
            Assert.Contains("nameGameObject: [new-project]", screen);

            // Leaving the new project must list it under the default name that the content panel
            // showed.
            Assert.Contains("      new-project\n", Ui.Do("press OnExitClick"));
        }

        [Fact]
        public void ProjectNameAndSourceFolderAreKept()
        {
            Ui.Start();

            // The name and source folder are typed on two different panels, and the build panel is
            // then left with OnFullCancelClick. The assertions below show that both values are
            // still stored after the cancel.
            Ui.Do("press OnProjectListClick", "press OnNewProjectClick", "type nameGameObject shop", "press OnBuildClick",
                "type srcInputGameObject /work/shop", "press OnFullCancelClick");
            var screen = Ui.Do("press OnExitClick");

            Assert.Contains("      shop\n", screen);
            var project = Project.Find(1);
            Assert.Equal("shop", project.name);
            Assert.Equal("/work/shop", project.src);
        }

        [Fact]
        public void DeleteProjectAsksThenRemovesItFromTheList()
        {
            Ui.Start();
            Ui.Do("press OnProjectListClick", "press OnNewProjectClick");

            var screen = Ui.Do("press OnDeleteClick");
            // Delete first asks through a gui dialog that names the project.
            Assert.Contains("gui: Delete new-project ?", screen);
            // Answering No keeps the content panel open and removes the dialog from the screen.
            screen = Ui.Do("gui No");
            Assert.Equal("ProjectContentPanel(Clone)", Panel(screen));
            Assert.DoesNotContain("gui:", screen);

            // Answering Yes returns to the list, which must no longer contain the project.
            screen = Ui.Do("press OnDeleteClick", "gui Yes");
            Assert.Equal("ProjectListPanel(Clone)", Panel(screen));
            Assert.DoesNotContain("new-project", screen);
        }

        [Fact]
        public void ModuleMapPutsRelatedModulesInOneLinkBoxByLevel()
        {
            Ui.Start();
            var project = Project.New();
            var shop = NewModule(project.id, "Shop");
            var user = NewModule(project.id, "User");
            var order = NewModule(project.id, "Order");
            var tag = NewModule(project.id, "Tag");
            // Shop and Order both relate to User, so the three form one connected group. Tag's
            // relation has no aim, so Tag is linked to nothing.
            NewRelation(shop, user, Relation.TypeEnum.HasMany);
            NewRelation(order, user, Relation.TypeEnum.BelongsTo);
            NewRelation(tag, null, Relation.TypeEnum.BelongsTo);

            Ui.Do("press OnProjectListClick", "press OnButtonClick");

            // Map gives one string per link box, each level written as id:names. The expected
            // value puts Shop, User and Order at levels 1 to 3 of one box, and Tag alone at level
            // 1 of a second box.
            Assert.Equal(new[] { "1:Shop 2:User 3:Order", "1:Tag" }, Ui.Map());
            // Only the two relations that have an aim draw a line, and Tag's aimless relation
            // draws none.
            Assert.Equal(2, Ui.Count("Line(Clone)"));
        }

        [Fact]
        public void NewModuleGetsTheDefaultFieldsAndKeepsItsNameAndDescription()
        {
            Ui.Start();

            var screen = Ui.Do("press OnProjectListClick", "press OnNewProjectClick", "press OnCreateModuleClick");
            Assert.Equal("ModuleContentPanel(Clone)", Panel(screen));
            // A new module starts with the five default fields held in the settings.
            foreach (var name in new[] { "id", "status", "admin_remark", "timestamps", "deleted_at" })
                Assert.Contains("nameGameObject: [" + name + "]", screen);

            // After leaving, the map shows the typed description "Order items". When the module is
            // opened again, the name typed as order_items comes back as OrderItem.
            Ui.Do("type nameInput order_items", "type descriptionInput Order items", "press OnExitClick");
            Assert.Equal(new[] { "1:Order items" }, Ui.Map());

            screen = Ui.Do("press OnButtonClick");
            Assert.Contains("nameInput: [OrderItem]", screen);
            Assert.Contains("descriptionInput: [Order items]", screen);
        }

        [Fact]
        public void FieldsAreAddedEditedAndDeleted()
        {
            Ui.Start();
            Ui.Do("press OnProjectListClick", "press OnNewProjectClick", "press OnCreateModuleClick");

            // A new field row is named new_field. The steps below use @6 for it because it comes
            // after the five default fields.
            Assert.Contains("nameGameObject: [new_field]", Ui.Do("press OnNewFieldClick"));
            // The expected field list shows that OnDeleteClick@4 removes admin_remark.
            Ui.Do("type nameGameObject@6 userName", "choose typeGameObject@6 String", "press OnDeleteClick@4");
            var screen = Ui.Do("press OnExitClick", "press OnButtonClick");

            // The field typed as userName is stored as user_name.
            Assert.Contains("nameGameObject: [user_name]", screen);
            Assert.Contains("typeGameObject: <String>", screen);
            Assert.DoesNotContain("admin_remark", screen);
            // The new field comes last in the stored order.
            Assert.Equal(new[] { "id", "status", "timestamps", "deleted_at", "user_name" },
                Module.GetFields(1).Select(f => f.name));
        }

        [Fact]
        public void RelationsAreAddedShownInvertedOnTheAimAndDeleted()
        {
            Ui.Start();
            var project = Project.New();
            NewModule(project.id, "User");
            NewModule(project.id, "Order");
            Ui.Do("press OnProjectListClick", "press OnButtonClick");

            // @2 opens Order, the second module made above, and a new relation row starts with no
            // aim chosen.
            var screen = Ui.Do("press OnButtonClick@2", "press OnNewRelationClick");
            Assert.Contains("moduleListGameObject: <choose module>", screen);
            // Once Order BelongsTo User is saved, the two modules join in one link box.
            Ui.Do("choose moduleListGameObject User", "choose relationTypeGameObject BelongsTo", "press OnExitClick");
            Assert.Equal(new[] { "1:User 2:Order" }, Ui.Map());

            // On User's panel the same relation appears inverted, as HasMany with Order as its
            // aim. This matches Relation.InversionTypeEnum for BelongsTo.
            screen = Ui.Do("press OnButtonClick@1");
            Assert.Contains("nameInput: [User]", screen);
            Assert.Contains("relationTypeGameObject: <HasMany>", screen);
            Assert.Contains("moduleListGameObject: <Order>", screen);

            // Deleting the relation from User's side removes it for both modules, so the map
            // splits into two boxes with no line.
            screen = Ui.Do("press OnDeleteClick@2", "press OnExitClick");
            Assert.Equal(new[] { "1:User", "1:Order" }, Ui.Map());
        }

        [Fact]
        public void DeleteModuleAsksThenRemovesItAndItsRelations()
        {
            Ui.Start();
            var project = Project.New();
            var user = NewModule(project.id, "User");
            var order = NewModule(project.id, "Order");
            NewRelation(order, user, Relation.TypeEnum.BelongsTo);
            Ui.Do("press OnProjectListClick", "press OnButtonClick", "press OnButtonClick@2");

            // A module's delete asks first, as a project's does, and No keeps the module panel
            // open.
            Assert.Contains("gui: Delete Order ?", Ui.Do("press OnDeleteClick"));
            Assert.Equal("ModuleContentPanel(Clone)", Panel(Ui.Do("gui No")));
            // Yes deletes Order and returns to the project panel. The assertions below show that
            // the BelongsTo relation to User went with it, leaving no line and no stored relation
            // for User.
            var screen = Ui.Do("press OnDeleteClick", "gui Yes");

            Assert.Equal("ProjectContentPanel(Clone)", Panel(screen));
            Assert.Equal(new[] { "1:User" }, Ui.Map());
            Assert.Equal(0, Ui.Count("Line(Clone)"));
            Assert.Empty(Module.GetRelations(user.id));
        }

        [Fact]
        public void SettingsAreKeptAndUsedByTheNextNewModule()
        {
            Ui.Start();
            // Changes every kind of setting. A sixth default field is added and filled, the first
            // default field is renamed to key, and the field at @2 (status, going by the expected
            // list below) is deleted.
            Ui.Do("press OnSettingClick", "type authorNameGameObject Ann", "choose programLanguageGameObject Gorm",
                "choose moduleRelationTypeGameObject RealRelation", "press OnCreateFieldClick",
                "type nameGameObject@6 user_name", "type descriptionGameObject@6 User name", "choose typeGameObject@6 String",
                "type nameGameObject@1 key", "press OnDeleteClick@2", "press OnExitClick");

            // Restart runs the scene again on the same data folder, so everything shown next must
            // come from the database and not from the objects of the first run.
            Ui.Restart();
            var screen = Ui.Do("press OnSettingClick");
            Assert.Contains("authorNameGameObject: [Ann]", screen);
            Assert.Contains("programLanguageGameObject: <Gorm>", screen);
            Assert.Contains("moduleRelationTypeGameObject: <RealRelation>", screen);
            Assert.Contains("descriptionGameObject: [User name]", screen);

            Ui.Do("press OnExitClick", "press OnProjectListClick", "press OnNewProjectClick", "press OnCreateModuleClick");
            // The next new module takes its fields from the edited settings: key in place of id,
            // no status, and the added user_name last with type String.
            Assert.Equal(new[] { "key", "admin_remark", "timestamps", "deleted_at", "user_name" },
                Module.GetFields(1).Select(f => f.name));
            Assert.Equal(Field.TypeEnum.String, Module.GetFields(1).Last().type);
        }

        [Fact]
        public void FullBuildAsksForTheFolderThenShowsTheMessagesAndSavesTheStates()
        {
            Ui.Start();
            Ui.Do("press OnProjectListClick", "press OnNewProjectClick", "press OnCreateModuleClick", "press OnExitClick");

            // The build panel first shows an empty source folder.
            Assert.Contains("srcInputGameObject: []", Ui.Do("press OnBuildClick"));
            // The wait command comes after the build is started, and the screen it returns is the
            // one checked below.
            var screen = Ui.Do("type srcInputGameObject " + Path.Combine(Path.GetTempPath(), "shop"), "press OnFullBuildClick", "wait");

            // The test expects this message on Linux, yet the build still records BuildOver on the
            // module and the project.
            Assert.Contains("Can't be used on Linux, sorry...", screen);
            Assert.Contains("(OnCompleteClick)", screen);
            Assert.Equal(Module.BuildEnum.BuildOver, Module.Find(1).build);
            Assert.Equal(Project.BuildEnum.BuildOver, Project.Find(1).build);

            // After OnCompleteClick the build choice shows IncrementBuild, and it is still shown
            // after leaving the project and opening it again.
            screen = Ui.Do("press OnCompleteClick");
            Assert.Contains("buildDropdown: <IncrementBuild>", screen);
            Assert.DoesNotContain("(OnCompleteClick)", screen);
            Assert.Contains("buildDropdown: <IncrementBuild>", Ui.Do("press OnExitClick", "press OnButtonClick"));
        }

        [Fact]
        public void BuildKeepsEachRelationAsItWasSet()
        {
            Ui.Start();
            var project = Project.New();
            var user = NewModule(project.id, "User");
            NewRelation(user, NewModule(project.id, "Profile"), Relation.TypeEnum.HasOne);
            Ui.Do("press OnProjectListClick", "press OnButtonClick", "press OnBuildClick",
                "type srcInputGameObject " + Path.Combine(Path.GetTempPath(), "shop"), "press OnFullBuildClick", "wait");

            // Exactly one relation must remain on User after the build, and it must still be
            // HasOne, now marked BuildOver.
            var relation = Assert.Single(Module.GetRelations(user.id));
            Assert.Equal(Relation.TypeEnum.HasOne, relation.type);
            Assert.Equal(Relation.BuildEnum.BuildOver, relation.build);
        }
    }
}
