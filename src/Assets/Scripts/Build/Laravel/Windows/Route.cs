/*
 * Adds one Laravel resource route for a module to routes\api.php, but only on a full build or when
 * the module is still unbuilt. The URI is the plural of the snake-like name, and the controller is
 * Api\<plural name>Controller. The route is limited to index, show, store, update and destroy.
 */
using System.Collections.Generic;
using Models;
using Build.OS.Windows;

/// <summary>
/// 构建 laravel 的 route 类
/// </summary>
namespace Build.Laravel.Windows
{
    using Helper = global::Build.Helper;

    public static class Route
    {
        /// <summary>
        /// 构建路由
        /// </summary>
        /// <param name="moduleObject">数据对象</param>
        /// <param name="fullBuild">是否全量构建</param>
        /// <param name="projectSrc">项目源代码目录</param>
        public static void Build(ModuleObject moduleObject, bool fullBuild, string projectSrc)
        {
            if (fullBuild || moduleObject.build == Module.BuildEnum.UnBuild)
            {
                // The module description becomes a PHP comment above the route. Here MakeSnakelike
                // runs before MakePlural, the reverse of the order used for collection keys in
                // Resource.
                string routeString = "\n                // " + moduleObject.description +
                                     "\n                Route::resource('" + Helper.MakePlural(Helper.MakeSnakelike(moduleObject.name)) + "', \\App\\Http\\Controllers\\Api\\" + Helper.MakePlural(moduleObject.name) +
                                     "Controller::class)->only(['index', 'show', 'store', 'update', 'destroy']);" +
                                     "\n                ";
                string filePath = projectSrc + "\\routes\\api.php";

                List<FileInsertContent> fileInsertContents = new List<FileInsertContent>();
                // The tag is the route marker comment in api.php, with no leading newline. Only
                // this one insert is passed.
                fileInsertContents.Add(new FileInsertContent() {insertContent = routeString, tagString = "//<------ route api↑"});
                FileHelper.InsertContentToFile(filePath, fileInsertContents);
            }
        }
    }
}
