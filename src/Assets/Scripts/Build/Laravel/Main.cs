/*
 * Drives a Laravel project build from the saved project definition and reports progress to the
 * project panel. Init must run first: it finds the panel, loads the settings and collects the
 * project's modules with their fields and relations. On a full build it also marks them all
 * unbuilt so every generator writes its files. StartBuild continues only on Windows. There it
 * checks for Git, initialises an empty folder from templates on a full build, then runs the
 * generators module by module with a commit before and after each. SaveBuild afterwards marks
 * everything built and stores it.
 */
using System.Collections.Generic;
using System.IO;
using Build.Laravel.Windows;
using Build.OS.Windows;
using Models;
using PanelScripts;
using UnityEngine;
using FileHelper = Build.OS.Windows.FileHelper;
using Resource = Build.Laravel.Windows.Resource;
using Model = Build.Laravel.Windows.Model;

namespace Build.Laravel
{
    public class Main
    {
        /// <summary>
        /// Its textObjects list receives every message added through AddMessage.
        /// </summary>
        private ProjectContentPanel _projectContentPanel;
        /// <summary>
        /// Created in WindowsBuild with the project folder as working directory. Init leaves it
        /// null, so WindowsInitProject and WindowsBuildProject depend on WindowsBuild having set it
        /// first.
        /// </summary>
        private CommandRunner _gitRunner;


        /// <summary>
        /// 是否完整的创建项目
        /// </summary>
        private bool _fullBuild;


        /// <summary>
        /// Loaded once in Init and passed to the generators that take it, such as Controller, which
        /// reads authorName from it.
        /// </summary>
        private Setting _setting;


        /// <summary>
        /// 项目详情
        /// </summary>
        private ProjectCollection _projectCollection;

        /// <summary>
        /// Fills _projectCollection from storage. The panel must already exist as a clone under
        /// Canvas, or the lookup throws a NullReferenceException.
        /// </summary>
        public void Init(int projectId, bool fullBuild)
        {
            this._fullBuild = fullBuild;


            // 查找需要的部件
            this._projectContentPanel = GameObject.Find("Canvas").transform.Find("ProjectContentPanel(Clone)")
                .GetComponent<ProjectContentPanel>();


            // 获取配置
            this._setting = Setting.Get();


            // 获取项目
            this._projectCollection = new ProjectCollection()
            {
                projectObject = Project.Find(projectId)
            };


            // 获取模型
            List<ModuleObject> moduleObjects = Project.GetModuleList(this._projectCollection.projectObject.id);
            // Each module gets its own ModuleCollection holding its fields and relations, in the
            // order GetModuleList returns them.
            this._projectCollection.moduleCollections = new List<ModuleCollection>();
            moduleObjects.ForEach(mo =>
            {
                ModuleCollection mc = new ModuleCollection()
                {
                    moduleObject = mo
                };
                mc.fieldObjects = Module.GetFields(mo.id);
                mc.relationObjects = Module.GetRelations(mo.id);
                this._projectCollection.moduleCollections.Add(mc);
            });


            // 是否完整创建?
            if (fullBuild)
            {
                // Resetting every flag to UnBuild makes generators that skip built modules write
                // everything again; SaveBuild later marks them built.
                this._projectCollection.moduleCollections.ForEach(mc =>
                {
                    mc.fieldObjects.ForEach(fo => { fo.build = Field.BuildEnum.UnBuild; });
                    mc.relationObjects.ForEach(ro => { ro.build = Relation.BuildEnum.UnBuild; });
                    mc.moduleObject.build = Module.BuildEnum.UnBuild;
                });
            }
        }


        /// <summary>
        /// 保存构建状态
        /// </summary>
        public void SaveBuild()
        {
            // Run after a build: every field, relation and module is marked BuildOver and saved,
            // then the project, so the next incremental build skips them.
            this.AddMessage(TextObject.TypeEnum.Info, "Saving changes, please wait...", "正在保存修改，请稍后...");


            // 字段/关系/模型
            this._projectCollection.moduleCollections.ForEach(mc =>
            {
                mc.fieldObjects.ForEach(fo =>
                {
                    fo.build = Field.BuildEnum.BuildOver;
                    Field.Save(fo);
                });
                mc.relationObjects.ForEach(ro =>
                {
                    ro.build = Relation.BuildEnum.BuildOver;
                    //只有原始关系才保存，反向的会改写它的方向和类型
                    if (ro.original) Relation.Save(ro);
                });
                mc.moduleObject.build = Module.BuildEnum.BuildOver;
                Module.Save(mc.moduleObject);
            });


            // 保存一下构建情况。
            this.AddMessage(TextObject.TypeEnum.Success, "Finish!", "完成!");
            this._projectCollection.projectObject.build = Project.BuildEnum.BuildOver;
            Project.Save(this._projectCollection.projectObject);
        }

        /// <summary>
        /// 添加信息到版面
        /// </summary>
        public void AddMessage(TextObject.TypeEnum typeEnum, string engString, string localString)
        {
            // Each call adds two panel lines, the local text first and then the English one.
            this._projectContentPanel.textObjects.Add(new TextObject()
            {
                text = localString, typeEnum = typeEnum
            });
            this._projectContentPanel.textObjects.Add(new TextObject()
            {
                text = engString, typeEnum = typeEnum
            });
        }

        /// <summary>
        /// Result of StartBuild; DirectoryError comes from the empty-folder check in
        /// WindowsInitProject.
        /// </summary>
        public enum ResponseStatusEnum
        {
            Success,
            OsError,
            DirectoryError
        }

        /// <summary>
        /// 启动构建
        /// </summary>
        public ResponseStatusEnum StartBuild()
        {
            this.AddMessage(TextObject.TypeEnum.Info, "start build...", "开始创建...");
            // Only Windows builds. Linux and Mac log a message in both languages and return
            // OsError without touching the disk.
            switch (Helper.GetOsVersion())
            {
                case Helper.PlatformEnum.Windows:
                    return this.WindowsBuild();
                case Helper.PlatformEnum.Linux:
                    this.AddMessage(TextObject.TypeEnum.Danger, "Can't be used on Linux, sorry...",
                        "操作系统错误！还未适配 Linux ...");
                    return ResponseStatusEnum.OsError;
                case Helper.PlatformEnum.Mac:
                    this.AddMessage(TextObject.TypeEnum.Danger, "Can't be used on Mac, sorry...",
                        "操作系统错误！还未适配 Mac ...");
                    return ResponseStatusEnum.OsError;
                default:
                    return ResponseStatusEnum.OsError;
            }
        }

        /// <summary>
        /// Windows 中创建
        /// </summary>
        private ResponseStatusEnum WindowsBuild()
        {
            string projectSrc = this._projectCollection.projectObject.src;
            this.AddMessage(TextObject.TypeEnum.Warm, "src: " + projectSrc, "项目路径: " + projectSrc);

            // Creates the folder if it is missing so Git has a working directory. An existing
            // folder is left as is; the emptiness check comes later.
            Directory.CreateDirectory(projectSrc);


            // 开始创建，从最基础的 Git 开始，先进行项目初始化
            this._gitRunner = new CommandRunner("git", projectSrc);
            try
            {
                // "git version" only proves that Git can be started. If the executable is not
                // found, Process.Start throws and the build stops with OsError before anything is
                // written.
                this._gitRunner.Run("version");
            }
            catch (System.Exception)
            {
                this.AddMessage(TextObject.TypeEnum.Danger, "Git is requested", "请先安装 Git !");
                return ResponseStatusEnum.OsError;
            }


            // 项目初始化，需要将最初始的 git/laravel/一些文件加入。
            if (this._fullBuild)
            {
                // Initialisation runs only on full builds, and any non-Success result ends the
                // build before the generators run.
                ResponseStatusEnum initBuildAssert = this.WindowsInitProject();
                if (initBuildAssert != ResponseStatusEnum.Success)
                {
                    return initBuildAssert;
                }
            }


            // 开始创建项目
            return this.WindowsBuildProject(projectSrc);
        }


        /// <summary>
        /// Windows 项目初始化
        /// </summary>
        /// <returns></returns>
        private ResponseStatusEnum WindowsInitProject()
        {
            string projectSrc = this._projectCollection.projectObject.src;

            if (this._fullBuild)
            {
                // A full build needs a folder with no files and no subfolders, so the repository
                // starts from the templates alone.
                if (Directory.GetDirectories(projectSrc).Length != 0 || Directory.GetFiles(projectSrc).Length != 0)
                {
                    this.AddMessage(TextObject.TypeEnum.Danger, "we need empty Directory！",
                        "请选择一个空文件夹！");
                    return ResponseStatusEnum.DirectoryError;
                }
            }
            else
            {
                if (Directory.GetDirectories(projectSrc).Length == 0 && Directory.GetFiles(projectSrc).Length == 0)
                {
                    this.AddMessage(TextObject.TypeEnum.Danger, "Directory error！", "文件夹错误！");
                    return ResponseStatusEnum.DirectoryError;
                }
            }


            // 先创建仓库
            this._gitRunner.Run("init");
            this.AddMessage(TextObject.TypeEnum.Info, "git init", "仓库初始化");


            // 创建 .gitignore 文件
            FileHelper.SetLaravelInitFile(projectSrc, "\\.gitignore");


            // 创建完成后，加入 git。
            this._gitRunner.GitCommit("add .gitignore");
            // The folder held nothing but .gitignore when GitCommit ran "add -A", so that commit
            // contains only this file.
            this.AddMessage(TextObject.TypeEnum.Info, "add .gitignore", "加入 git 忽略文件");


            // 维持目录创建
            this.AddMessage(TextObject.TypeEnum.Info, "building basic files, please wait...",
                "正在创建基础文件，请稍候...");
            // The template tree is copied only after .gitignore has been committed, so its rules
            // already apply when the next GitCommit stages everything.
            FileHelper.CopyLaravelAllFiles(projectSrc);


            // 创建完成后，加入 git。
            this._gitRunner.GitCommit("init project");
            this.AddMessage(TextObject.TypeEnum.Success, "Project init complete!", "项目完成初始化!");

            return ResponseStatusEnum.Success;
        }

        /// <summary>
        /// Windows 项目创建
        /// </summary>
        private ResponseStatusEnum WindowsBuildProject(string projectSrc)
        {
            // 模型开始创建
            this._projectCollection.moduleCollections.ForEach(mc =>
            {
                // GitCommit stages with "add -A", so this commit picks up anything still
                // uncommitted before the module's files are written. The commit after the module
                // then holds only its generated files. Run does not check the exit code, so a
                // commit with nothing to add passes without error.
                this._gitRunner.GitCommit("start for " + mc.moduleObject.name);
                this.WindowsBuildModule(mc, projectSrc);
                this._gitRunner.GitCommit("build " + mc.moduleObject.name + " over");
            });


            // Incremental builds never run OpenApi.Build, so the user is told to update the
            // documentation by hand.
            if (!this._fullBuild)
            {
                this.AddMessage(TextObject.TypeEnum.Warm, "Please modify the OpenApi manually...",
                    "增量更新不支持 OpenApi 操作，请手动修改文档...");
            }

            this.AddMessage(TextObject.TypeEnum.Success, "Build Success!", "创建成功!");
            return ResponseStatusEnum.Success;
        }

        private void WindowsBuildModule(ModuleCollection moduleCollection, string projectSrc)
        {
            // Generators run in this fixed order for each module. Each one takes fullBuild and
            // decides itself whether to write, as Collection and Controller do by also accepting
            // modules still marked UnBuild.
            Model.Build(moduleCollection, this._setting, this._fullBuild, projectSrc);
            this.AddMessage(TextObject.TypeEnum.Info,
                "File \"" + moduleCollection.moduleObject.name + "\" Model created successfully!",
                "模型『" + moduleCollection.moduleObject.description + "』文件创建成功!");

            Observer.Build(moduleCollection, this._fullBuild, projectSrc);
            this.AddMessage(TextObject.TypeEnum.Info,
                "File \"" + moduleCollection.moduleObject.name + "\" Observer created successfully!",
                "观察者『" + moduleCollection.moduleObject.description + "』文件创建成功!");

            Resource.Build(moduleCollection, this._fullBuild, projectSrc);
            this.AddMessage(TextObject.TypeEnum.Info,
                "File \"" + moduleCollection.moduleObject.name + "\" Resource created successfully!",
                "资源『" + moduleCollection.moduleObject.description + "』文件创建成功!");

            Collection.Build(moduleCollection.moduleObject, this._fullBuild, projectSrc);
            this.AddMessage(TextObject.TypeEnum.Info,
                "File \"" + moduleCollection.moduleObject.name + "\" Collection created successfully!",
                "集合『" + moduleCollection.moduleObject.description + "』文件创建成功!");

            Controller.Build(moduleCollection.moduleObject, this._setting, this._fullBuild, projectSrc);
            this.AddMessage(TextObject.TypeEnum.Info,
                "File \"" + moduleCollection.moduleObject.name + "\" Controller created successfully!",
                "控制器『" + moduleCollection.moduleObject.description + "』文件创建成功!");

            Request.Build(moduleCollection, this._setting, this._fullBuild, projectSrc);
            this.AddMessage(TextObject.TypeEnum.Info,
                "File \"" + moduleCollection.moduleObject.name + "\" Request created successfully!",
                "表单验证器『" + moduleCollection.moduleObject.description + "』文件创建成功!");

            // Rule has no progress message of its own.
            Rule.Build(moduleCollection.moduleObject, this._fullBuild, projectSrc);

            Policy.Build(moduleCollection.moduleObject, this._fullBuild, projectSrc);
            this.AddMessage(TextObject.TypeEnum.Info,
                "File \"" + moduleCollection.moduleObject.name + "\" Policy created successfully!",
                "权限验证器『" + moduleCollection.moduleObject.description + "』文件创建成功!");

            Route.Build(moduleCollection.moduleObject, this._fullBuild, projectSrc);
            this.AddMessage(TextObject.TypeEnum.Info,
                "File \"" + moduleCollection.moduleObject.name + "\" Route created successfully!",
                "路由『" + moduleCollection.moduleObject.description + "』文件创建成功!");

            Migration.Build(moduleCollection, this._setting, this._fullBuild, projectSrc);
            this.AddMessage(TextObject.TypeEnum.Info,
                "File \"" + moduleCollection.moduleObject.name + "\" Migration created successfully!",
                "数据表『" + moduleCollection.moduleObject.description + "』文件创建成功!");

            Seeder.Build(moduleCollection.moduleObject, this._fullBuild, projectSrc);
            this.AddMessage(TextObject.TypeEnum.Info,
                "File \"" + moduleCollection.moduleObject.name + "\" Seeder created successfully!",
                "虚拟数据『" + moduleCollection.moduleObject.description + "』文件创建成功!");

            Factory.Build(moduleCollection, this._setting, this._fullBuild, projectSrc);
            this.AddMessage(TextObject.TypeEnum.Info,
                "File \"" + moduleCollection.moduleObject.name + "\" Factory created successfully!",
                "数据工厂『" + moduleCollection.moduleObject.description + "』文件创建成功!");

            Test.Build(moduleCollection, this._setting, this._fullBuild, projectSrc);
            this.AddMessage(TextObject.TypeEnum.Info,
                "File \"" + moduleCollection.moduleObject.name + "\" PHPUnit created successfully!",
                "单元测试『" + moduleCollection.moduleObject.description + "』文件创建成功!");

            if (this._fullBuild)
            {
                // Written only on full builds.
                OpenApi.Build(moduleCollection, projectSrc);
                this.AddMessage(TextObject.TypeEnum.Info,
                    "File \"" + moduleCollection.moduleObject.name + "\" OpenApi write successfully!",
                    "文档『" + moduleCollection.moduleObject.description + "』写入成功!");
            }
        }
    }
}
