/*
 * For a module being fully built or not yet built, writes a seeder class that creates 50 records
 * through the model's factory. It then registers that seeder in DatabaseSeeder. The seeder class
 * name, its file name, and the inserted $this->call line all use MakePlural(name). That is why the
 * call resolves to the class just written.
 */
using System.Collections.Generic;
using Models;
using Build.OS.Windows;

/// <summary>
/// 构建 laravel 的 Seeder 类
/// </summary>
namespace Build.Laravel.Windows
{
    using Helper = global::Build.Helper;

    public static class Seeder
    {
        /// <summary>
        /// 构建 Seeder
        /// </summary>
        /// <param name="moduleObject">数据对象</param>
        /// <param name="fullBuild">是否全量构建</param>
        /// <param name="projectSrc">项目文件目录</param>
        public static void Build(ModuleObject moduleObject, bool fullBuild, string projectSrc)
        {
            // Same gate as the other builders: a full build, or a module whose own flag is still
            // UnBuild.
            if (fullBuild || moduleObject.build == Module.BuildEnum.UnBuild)
            {
                //生成 Seeder 文件
                string seederFileContent = "<?php\n" +
                                           "namespace Database\\Seeders;\n\n" +
                                           "use App\\Models\\" + moduleObject.name + ";\n" +
                                           "use Illuminate\\Database\\Seeder;\n\n" +
                                           "class " + Helper.MakePlural(moduleObject.name) + "Seeder extends Seeder\n" +
                                           "{\n" +
                                           "    /**\n" +
                                           "     * Run the database seeds.\n" +
                                           "     *\n" +
                                           "     * @return void\n" +
                                           "     */\n" +
                                           "    public function run()\n" +
                                           "    {\n" +
                                           "        //生成数据集合\n" +
                                           "        " + moduleObject.name + "::factory(50)->create();\n" +
                                           "    }\n" +
                                           "}\n";
                // For example, module Order gives
                // database\seeders\<MakePlural("Order")>Seeder.php. The generated run() calls
                // Order::factory(50)->create().
                FileHelper.CreateNewFile(projectSrc + "\\database\\seeders\\" + Helper.MakePlural(moduleObject.name) + "Seeder.php", seederFileContent);

                //修改 DatabaseSeeder 文件
                string databaseSeederContent = "\n            // " + moduleObject.description +
                                               "\n            $this->call(" + Helper.MakePlural(moduleObject.name) + "Seeder::class);";
                // DatabaseSeeder.php is edited in place, not regenerated, so registrations from
                // earlier modules are kept.
                string databaseSeederFilePath = projectSrc + "\\database\\seeders\\DatabaseSeeder.php";

                List<FileInsertContent> fileInsertContents = new List<FileInsertContent>();
                // The inserted text is a comment holding the module description, then the
                // $this->call line. Both are indented to sit inside DatabaseSeeder's run body.
                fileInsertContents.Add(new FileInsertContent() {insertContent = databaseSeederContent, tagString = "//<------ databaseSeeder↑"});
                FileHelper.InsertContentToFile(databaseSeederFilePath, fileInsertContents);
            }
        }
    }
}
