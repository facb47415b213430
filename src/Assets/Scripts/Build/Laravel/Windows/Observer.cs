/*
 * Generates a Laravel observer class for a newly created module and registers it in the project's
 * ObserverProvider. Build calls FullBuild only on a full build or when the module is UnBuild, and
 * FullBuild then writes only when the module is UnBuild, so a module that is already built gets
 * nothing even on a full build. The observer holds an empty created hook plus saving and saved
 * hooks whose bodies come from per-field generators. Registration inserts an observe() line at a
 * marker in ObserverProvider.php; unlike the model generator, lines here end in \n only.
 */
using System.Collections.Generic;
using Models;
using Relation = Models.Relation;
namespace Build.Laravel.Windows
{
    using Helper = global::Build.Helper;

    /// <summary>
    /// Stateless generator; all output goes through OS.Windows.FileHelper.
    /// </summary>
    public static class Observer
    {
        /// <summary>
        /// There is no incremental path: an existing observer is never updated by this method.
        /// </summary>
        public static void Build(ModuleCollection moduleCollection, bool fullBuild, string projectSrc)
        {
            //全新建立
            if (fullBuild || moduleCollection.moduleObject.build == Module.BuildEnum.UnBuild)
            {
                FullBuild(moduleCollection, projectSrc);
            }
        }

        private static void FullBuild(ModuleCollection moduleCollection, string projectSrc)
        {
            // This second check means fullBuild alone never rewrites an observer; only a module
            // still marked UnBuild gets one.
            if (moduleCollection.moduleObject.build == Module.BuildEnum.UnBuild)
            {
                // The model parameter is named with Helper.MakeSmallHump of the module name, and
                // the per-field generators receive that same name so their code refers to the
                // right variable.
                var observerContent = "<?php" +
                                      "\n" +
                                      "\nnamespace App\\Observers;" +
                                      "\n" +
                                      "\nuse App\\Models\\" + moduleCollection.moduleObject.name + ";" +
                                      "\n" +
                                      "\n// creating, created, updating, updated, saving," +
                                      "\n// saved,  deleting, deleted, restoring, restored" +
                                      "\n" +
                                      "\nclass " + moduleCollection.moduleObject.name + "Observer" +
                                      "\n{" +
                                      "\n    public function created(" + moduleCollection.moduleObject.name + " $" +
                                      Helper.MakeSmallHump(moduleCollection.moduleObject.name) + ")" +
                                      "\n    {" +
                                      "\n        " +
                                      "\n    }" +
                                      "\n" +
                                      "\n";

                //saving
                observerContent = observerContent +
                                  "\n    public function saving(" + moduleCollection.moduleObject.name + " $" +
                                  Helper.MakeSmallHump(moduleCollection.moduleObject.name) +
                                  ")" +
                                  "\n    {" +
                                  "\n        $original = $" + Helper.MakeSmallHump(moduleCollection.moduleObject.name) +
                                  "->getOriginal();" +
                                  "\n" +
                                  "\n        " +
                                  "";
                // GetSavingString returns an empty string for every field type, so the saving body
                // holds only the $original assignment.
                moduleCollection.fieldObjects.ForEach(fo =>
                {
                    observerContent += GetSavingString(fo,
                        Helper.MakeSmallHump(moduleCollection.moduleObject.name));
                });

                observerContent = observerContent +
                                  "\n    }" +
                                  "\n";

                //saved
                observerContent = observerContent +
                                  "\n    public function saved(" + moduleCollection.moduleObject.name + " $" +
                                  Helper.MakeSmallHump(moduleCollection.moduleObject.name) +
                                  ")" +
                                  "\n    {" +
                                  "\n        $original = $" + Helper.MakeSmallHump(moduleCollection.moduleObject.name) +
                                  "->getOriginal();" +
                                  "\n" +
                                  "\n        " +
                                  "";
                // Only Storage fields add code to the saved hook; every other field adds nothing.
                moduleCollection.fieldObjects.ForEach(fo =>
                {
                    observerContent += GetSavedString(fo,
                        Helper.MakeSmallHump(moduleCollection.moduleObject.name));
                });

                observerContent = observerContent +
                                  "\n    }" +
                                  "\n";

                observerContent = observerContent +
                                  "\n            }" +
                                  "\n";

                // Written to app\Observers under the module name plus "Observer", matching the
                // class name in the file.
                OS.Windows.FileHelper.CreateNewFile(
                    projectSrc + @"\app\Observers\" + moduleCollection.moduleObject.name + "Observer.php",
                    observerContent);

                //provider
                var observerProviderContent = "\n        // " + moduleCollection.moduleObject.description +
                                              "\n        \\App\\Models\\" + moduleCollection.moduleObject.name +
                                              "::observe(\\App\\Observers\\" + moduleCollection.moduleObject.name +
                                              "Observer::class);" +
                                              "\n";
                // The provider file must already exist and contain the marker, since the observe()
                // line is inserted rather than written as a new file.
                var originalUrl = projectSrc + @"\app\Providers\ObserverProvider.php";
                var inserts = new List<OS.Windows.FileInsertContent>();
                // The marker "//<------ observer↑" has to be present in ObserverProvider.php for
                // registration to find its place.
                inserts.Add(new OS.Windows.FileInsertContent
                    { insertContent = observerProviderContent, tagString = "//<------ observer↑" });
                OS.Windows.FileHelper.InsertContentToFile(originalUrl, inserts);
            }
        }

        /// <summary>
        /// Every field type reaches the default branch and gets an empty string; the switch is the
        /// place where per-type saving code can be added.
        /// </summary>
        private static string GetSavingString(FieldObject fieldObject, string moduleNameSmallHump)
        {
            // ReSharper disable once SwitchStatementHandlesSomeKnownEnumValuesWithDefault
            switch (fieldObject.type)
            {
                default:
                    return "";
            }
        }

        /// <summary>
        /// For a Storage field avatar on a module variable user, the saved hook checks
        /// isDirty('avatar_id'), then calls usedStorage('avatar_id'), and calls deleteStorage with
        /// the previous id only when $original holds a non-zero avatar_id.
        /// </summary>
        private static string GetSavedString(FieldObject fieldObject, string moduleNameSmallHump)
        {
            if (fieldObject.type == Field.TypeEnum.Storage)
            {
                return "\n        // 引用" + fieldObject.description +
                       "\n        if ($" + moduleNameSmallHump + "->isDirty('" + fieldObject.name + "_id')) {" +
                       "\n            $" + moduleNameSmallHump + "->usedStorage('" + fieldObject.name + "_id');" +
                       "\n" +
                       "\n            if (isset($original['" + fieldObject.name + "_id']) && $original['" +
                       fieldObject.name + "_id'] != 0) {" +
                       "\n                $" + moduleNameSmallHump + "->deleteStorage($original['" + fieldObject.name +
                       "_id']);" +
                       "\n            }" +
                       "\n        }" +
                       "\n";
            }

            // Types other than Storage add nothing to the saved hook.
            return "";
        }
    }
}
