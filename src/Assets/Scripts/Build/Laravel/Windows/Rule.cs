/*
 * For a module being fully built or not yet built, writes app\Rules\Check<Name>IdTo<Name>.php, a
 * Laravel validation Rule. The generated passes() looks the submitted value up with <Name>::find.
 * On a hit it stores the found model on the request under the snake-like module name and returns
 * true; on a miss it returns false. Its message is the module description followed directly by
 * "not found!". The Rules folder is created before the file is written.
 */
using System.IO;
using Models;
using Build.OS.Windows;

/// <summary>
/// 构建 laravel 的 Rule 类
/// </summary>
namespace Build.Laravel.Windows
{
    using Helper = global::Build.Helper;

    public static class Rule
    {
        /// <summary>
        /// 构建规则
        /// </summary>
        /// <param name="moduleObject">数据对象</param>
        /// <param name="fullBuild">是否全量构建</param>
        /// <param name="projectSrc">项目文件目录</param>
        public static void Build(ModuleObject moduleObject, bool fullBuild, string projectSrc)
        {
            // Directory.CreateDirectory does nothing when app\Rules already exists, so this branch
            // can run again on later full builds. Through offsetSet, request code that runs after
            // validation can read the model by its snake-like key.
            if (fullBuild || moduleObject.build == Module.BuildEnum.UnBuild)
            {
                //生成文件夹
                Directory.CreateDirectory(projectSrc + "\\app\\Rules");

                //生成依存文件
                string content = "<?php\n\n" +
                                 "namespace App\\Rules;\n\n" +
                                 "use App\\Models\\" + moduleObject.name + ";\n" +
                                 "use Illuminate\\Contracts\\Validation\\Rule;\n\n" +
                                 "class Check" + moduleObject.name + "IdTo" + moduleObject.name + " implements Rule\n" +
                                 "{\n" +
                                 "    /**\n" +
                                 "     * Create a new rule instance.\n" +
                                 "     *\n" +
                                 "     * @return void\n" +
                                 "     */\n" +
                                 "    public function __construct()\n" +
                                 "    {\n" +
                                 "        //\n" +
                                 "    }\n\n" +
                                 "    /**\n" +
                                 "     * Determine if the validation rule passes.\n" +
                                 "     *\n" +
                                 "     * @param  string  $attribute\n" +
                                 "     * @param  mixed  $value\n" +
                                 "     * @return bool\n" +
                                 "     */\n" +
                                 "    public function passes($attribute, $value): bool\n" +
                                 "    {\n" +
                                 "        $" + Helper.MakeSnakelike(moduleObject.name) + " = " + moduleObject.name + "::find($value);\n" +
                                 "        if ($" + Helper.MakeSnakelike(moduleObject.name) + ") {\n" +
                                 "            request()->offsetSet('" + Helper.MakeSnakelike(moduleObject.name) + "', $" + Helper.MakeSnakelike(moduleObject.name) + ");\n" +
                                 "            return true;\n" +
                                 "        } else {\n" +
                                 "            return false;\n" +
                                 "        }\n" +
                                 "    }\n\n" +
                                 "    /**\n" +
                                 "     * Get the validation error message.\n" +
                                 "     *\n" +
                                 "     * @return string\n" +
                                 "     */\n" +
                                 "    public function message()\n" +
                                 "    {\n" +
                                 "        return '" + moduleObject.description + "not found!';\n" +
                                 "    }\n" +
                                 "}\n";
                // The file name repeats the class name Check<Name>IdTo<Name>, because Laravel's
                // PSR-4 autoloading needs the two to match. For example, module Order gives
                // CheckOrderIdToOrder.php.
                FileHelper.CreateNewFile(projectSrc + "\\app\\Rules\\Check" + moduleObject.name + "IdTo" + moduleObject.name + ".php", content);
            }
        }
    }
}
