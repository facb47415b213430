/*
 * Generates the PHP API controller for one module, with index, show, store, update and destroy
 * actions. Each action authorises through the module's policy and returns its Resource, its
 * Collection or an empty 204 response. The controller is written only when the build is full or
 * the module is still UnBuild, and it replaces any existing file. The author name from Setting and
 * the current date go into each doc block.
 */
using System;
using Models;

namespace Build.Laravel.Windows
{
    public static class Controller
    {
        public static void Build(ModuleObject moduleObject, Setting setting, bool fullBuild, string projectSrc)
        {
            // An incremental build leaves an already built module's controller untouched.
            if (fullBuild || moduleObject.build == Module.BuildEnum.UnBuild)
            {
                FullBuild(moduleObject, setting, projectSrc);
            }
        }

        private static void FullBuild(ModuleObject moduleObject, Setting setting, string projectSrc)
        {
            // Worked example for module "UserRole": modelName "userRole", collectModelName
            // "UserRoles", checkModuleName "user_role", collectCheckModuleName "user_roles". The
            // snake-case forms name the bound model parameters, and the camel form names the
            // injected model in index.
            string modelName = global::Build.Helper.MakeSmallHump(moduleObject.name); // user
            string collectModelName = global::Build.Helper.MakePlural(moduleObject.name); // Users
            string checkModuleName = global::Build.Helper.MakeSnakelike(modelName); // user
            string collectCheckModuleName = global::Build.Helper.MakePlural(checkModuleName); // users
            // Taken from the machine's current date at generation time.
            string dateNow = DateTime.Now.ToString("yyyy-MM-dd");

            // In this verbatim interpolated string a lone $ is copied literally, so ${modelName}
            // writes a PHP variable such as $userRole, and {{ }} write literal braces. In the
            // generated code, store drops null request values before create, while update passes
            // every request value.
            string back =
                $@"<?php

namespace App\Http\Controllers\Api;

use App\Http\Controllers\Controller;
use App\Http\Requests\Api\{moduleObject.name}Request;
use App\Http\Resources\{moduleObject.name}Resource;
use App\Http\Resources\Collections\{collectModelName}Collection;
use App\Models\{moduleObject.name};
use Illuminate\Auth\Access\AuthorizationException;

class {collectModelName}Controller extends Controller
{{
    /**
     * @description {moduleObject.name} 列表
     * @param {moduleObject.name}Request $request
     * @param {moduleObject.name} ${modelName}
     * @return {collectModelName}Collection
     * @throws AuthorizationException
     * @author {setting.authorName}
     * @date {dateNow}
     */
    public function index({moduleObject.name}Request $request, {moduleObject.name} ${modelName}): {collectModelName}Collection
    {{
        $this->authorize('viewAny', {moduleObject.name}::class);
        ${collectCheckModuleName} = ${modelName}->getList($request);
        return new {collectModelName}Collection(${collectCheckModuleName});
    }}

    /**
     * @description {moduleObject.name} 详情
     * @param {moduleObject.name} ${checkModuleName}
     * @return {moduleObject.name}Resource
     * @throws AuthorizationException
     * @author: {setting.authorName}
     * @date {dateNow}
     */
    public function show({moduleObject.name} ${checkModuleName}): {moduleObject.name}Resource
    {{
        $this->authorize('view', ${checkModuleName});
        return new {moduleObject.name}Resource(${checkModuleName});
    }}

    /**
     * @description 创建 {moduleObject.name}
     * @param {moduleObject.name}Request $request
     * @return {moduleObject.name}Resource
     * @throws AuthorizationException
     * @author {setting.authorName}
     * @date {dateNow}
     */
    public function store({moduleObject.name}Request $request): \Illuminate\Http\JsonResponse
    {{
        $this->authorize('create', {moduleObject.name}::class);
        ${checkModuleName} = {moduleObject.name}::create(array_filter($request->all(), function ($value) {{ return $value !== null; }}));
        return (new {moduleObject.name}Resource({moduleObject.name}::find(${checkModuleName}->id)))->response()->setStatusCode(201);
    }}

    /**
     * @description 修改 {moduleObject.name}
     * @param {moduleObject.name}Request $request
     * @param {moduleObject.name} ${checkModuleName}
     * @return {moduleObject.name}Resource
     * @throws AuthorizationException
     * @author {setting.authorName}
     * @date {dateNow}
     */
    public function update({moduleObject.name}Request $request, {moduleObject.name} ${checkModuleName}): \Illuminate\Http\JsonResponse
    {{
        $this->authorize('update', ${checkModuleName});
        ${checkModuleName}->update($request->all());
        return (new {moduleObject.name}Resource({moduleObject.name}::find(${checkModuleName}->id)))->response()->setStatusCode(201);
    }}

    /**
     * @description 删除 {moduleObject.name}
     * @param {moduleObject.name} ${checkModuleName}
     * @return array
     * @throws AuthorizationException
     * @author {setting.authorName}
     * @date {dateNow}
     */
    public function destroy({moduleObject.name} ${checkModuleName}): \Illuminate\Http\Response
    {{
        $this->authorize('delete', ${checkModuleName});
        ${checkModuleName}->delete();
        return response(null, 204);
    }}

}}
";

            // The file name uses the same plural form as the class, e.g. UserRolesController.php.
            OS.Windows.FileHelper.CreateNewFile(
                projectSrc + @"\app\Http\Controllers\Api\" + global::Build.Helper.MakePlural(moduleObject.name) + "Controller.php",
                back);
        }
    }
}
