/*
 * Writes a Laravel authorization policy class for one module to app\Policies\<Module>Policy.php
 * under the project root. Build decides whether anything is generated at all. FullBuild puts the
 * whole PHP source together from the module name and its small-camel form, then writes it with
 * FileHelper.CreateNewFile. There is no incremental path, so a policy that already exists is left
 * as it is unless a full build is requested.
 */
using Models;
using Build.OS.Windows;

namespace Build.Laravel.Windows
{
    using Helper = global::Build.Helper;

    public static class Policy
    {
        /// <summary>
        /// Generates only when fullBuild is set or the module has never been built
        /// (BuildEnum.UnBuild). In every other case the call does nothing, so new fields or
        /// relations never change an existing policy.
        /// </summary>
        public static void Build(ModuleObject moduleObject, bool fullBuild, string projectSrc)
        {
            if (fullBuild || moduleObject.build == Module.BuildEnum.UnBuild)
            {
                FullBuild(moduleObject, projectSrc);
            }
        }

        /// <summary>
        /// Produces the complete PHP class in a single string with "\n" line endings and hands it
        /// to FileHelper.CreateNewFile. Nothing in this path reads the existing file.
        /// </summary>
        private static void FullBuild(ModuleObject moduleObject, string projectSrc)
        {
            string moduleName = moduleObject.name;
            // The small-camel form of the module name becomes the PHP parameter variable in each
            // method signature and docblock, for example "$" + that form after the model type.
            string moduleNameSmallHump = Helper.MakeSmallHump(moduleObject.name);

            // The class extends a base Policy in App\Policies, which the target project has to
            // provide. All seven ability methods (viewAny, view, create, update, delete, restore,
            // forceDelete) accept a nullable User. Under Laravel's policy rules, that lets them
            // run for unauthenticated requests too. They all return true, leaving every action
            // allowed until the bodies are edited.
            string fileContent = "<?php\n" +
                                 "\n" +
                                 "namespace App\\Policies;\n" +
                                 "\n" +
                                 "use App\\Models\\" + moduleName + ";\n" +
                                 "use App\\Models\\User;\n" +
                                 "use Illuminate\\Auth\\Access\\HandlesAuthorization;\n" +
                                 "\n" +
                                 "class " + moduleName + "Policy extends Policy\n" +
                                 "{\n" +
                                 "    use HandlesAuthorization;\n" +
                                 "\n" +
                                 "    /**\n" +
                                 "     * index\n" +
                                 "     *\n" +
                                 "     * @param ?User $user\n" +
                                 "     * @return mixed\n" +
                                 "     */\n" +
                                 "    public function viewAny(?User $user): bool\n" +
                                 "    {\n" +
                                 "        //\n" +
                                 "        return true;\n" +
                                 "    }\n" +
                                 "\n" +
                                 "    /**\n" +
                                 "     * show\n" +
                                 "     *\n" +
                                 "     * @param ?User $user\n" +
                                 "     * @param  " + moduleName + "  $" + moduleNameSmallHump + "\n" +
                                 "     * @return mixed\n" +
                                 "     */\n" +
                                 "    public function view(?User $user, " + moduleName + " $" + moduleNameSmallHump + "): bool\n" +
                                 "    {\n" +
                                 "        //\n" +
                                 "        return true;\n" +
                                 "    }\n" +
                                 "\n" +
                                 "    /**\n" +
                                 "     * create, store\n" +
                                 "     *\n" +
                                 "     * @param ?User $user\n" +
                                 "     * @return mixed\n" +
                                 "     */\n" +
                                 "    public function create(?User $user): bool\n" +
                                 "    {\n" +
                                 "        //\n" +
                                 "        return true;\n" +
                                 "    }\n" +
                                 "\n" +
                                 "    /**\n" +
                                 "     * edit, update\n" +
                                 "     *\n" +
                                 "     * @param ?User $user\n" +
                                 "     * @param  " + moduleName + "  $" + moduleNameSmallHump + "\n" +
                                 "     * @return mixed\n" +
                                 "     */\n" +
                                 "    public function update(?User $user, " + moduleName + " $" + moduleNameSmallHump + "): bool\n" +
                                 "    {\n" +
                                 "        //\n" +
                                 "        return true;\n" +
                                 "    }\n" +
                                 "\n" +
                                 "    /**\n" +
                                 "     * destroy\n" +
                                 "     *\n" +
                                 "     * @param ?User $user\n" +
                                 "     * @param  " + moduleName + "  $" + moduleNameSmallHump + "\n" +
                                 "     * @return mixed\n" +
                                 "     */\n" +
                                 "    public function delete(?User $user, " + moduleName + " $" + moduleNameSmallHump + "): bool\n" +
                                 "    {\n" +
                                 "        //\n" +
                                 "        return true;\n" +
                                 "    }\n" +
                                 "\n" +
                                 "    /**\n" +
                                 "     * Determine whether the user can restore the model.\n" +
                                 "     *\n" +
                                 "     * @param ?User $user\n" +
                                 "     * @param  " + moduleName + "  $" + moduleNameSmallHump + "\n" +
                                 "     * @return mixed\n" +
                                 "     */\n" +
                                 "    public function restore(?User $user, " + moduleName + " $" + moduleNameSmallHump + "): bool\n" +
                                 "    {\n" +
                                 "        //\n" +
                                 "        return true;\n" +
                                 "    }\n" +
                                 "\n" +
                                 "    /**\n" +
                                 "     * Determine whether the user can permanently delete the model.\n" +
                                 "     *\n" +
                                 "     * @param ?User $user\n" +
                                 "     * @param  " + moduleName + "  $" + moduleNameSmallHump + "\n" +
                                 "     * @return mixed\n" +
                                 "     */\n" +
                                 "    public function forceDelete(?User $user, " + moduleName + " $" + moduleNameSmallHump + "): bool\n" +
                                 "    {\n" +
                                 "        //\n" +
                                 "        return true;\n" +
                                 "    }\n" +
                                 "}\n";

            // The backslash separators assume a Windows path. The file name is the module name
            // plus "Policy.php", matching the generated class name.
            FileHelper.CreateNewFile(projectSrc + @"\app\Policies\" + moduleName + "Policy.php", fileContent);
        }
    }
}
