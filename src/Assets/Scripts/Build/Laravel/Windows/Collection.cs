/*
 * Writes the PHP resource collection class for one module, named with the plural module name and
 * wrapping that module's Resource class. It writes only on a full build or for a module still
 * UnBuild, and replaces any existing file.
 */
using Models;

namespace Build.Laravel.Windows
{
    public static class Collection
    {
        public static void Build(ModuleObject moduleObject, bool fullBuild, string projectSrc)
        {
            if (fullBuild || moduleObject.build == Module.BuildEnum.UnBuild)
            {
                string back =
                    $@"<?php

namespace App\Http\Resources\Collections;

use App\Http\Resources\{moduleObject.name}Resource;
use Illuminate\Http\Resources\Json\ResourceCollection;

class {(global::Build.Helper.MakePlural(moduleObject.name))}Collection extends ResourceCollection
{{
    public $collects = {moduleObject.name}Resource::class;
}}
";

                // File.WriteAllText does not create folders, so app\Http\Resources\Collections
                // must already exist; for module "User" this writes UsersCollection.php.
                OS.Windows.FileHelper.CreateNewFile(
                    projectSrc + @"\app\Http\Resources\Collections\" + global::Build.Helper.MakePlural(moduleObject.name) + "Collection.php",
                    back);
            }
        }
    }
}
