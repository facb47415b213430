/*
 * Generates the PHP test sources for one module of a Laravel project, using Windows-style paths.
 * Build first derives naming variants of the module name into static fields. When a full build is
 * forced or the module is still UnBuild, it writes four feature test files and one unit test file.
 * The generators read those static fields instead of taking parameters, so Build must run first
 * for each module, and each call replaces the names left by the previous one. The unit file gets
 * one relation test per relation object, with the template chosen by relation type and the
 * setting's relation mode, and always ends with a pagination test.
 */
using System;
using System.IO;
using Models;
using static Build.Helper;
using static Build.OS.Windows.FileHelper;

namespace Build.Laravel.Windows
{
    public static class Test
    {
        /// <summary>
        /// These are the name variants shared by every generator below. They are all set at the
        /// start of Build and stay in place until the next Build call overwrites them.
        /// </summary>
        private static string bigHumpModuleName;
        private static string smallHumpModuleName;
        private static string bigHumpModuleNamePlural;
        private static string snakelikeModuleName;
        private static string snakelikeModuleNamePlural;
        private static string todayDateTime;

        /// <summary>
        /// 创建模块
        /// </summary>
        /// <param name="moduleCollection">模块数据集</param>
        /// <param name="setting">设置数据集</param>
        /// <param name="fullBuild">强制全构建</param>
        /// <param name="projectSrc">项目路径</param>
        public static void Build(ModuleCollection moduleCollection, Setting setting, bool fullBuild, string projectSrc)
        {
            // Each variant is derived from the one before. smallHump comes from the raw name,
            // snakelike comes from the smallHump form, and each plural comes from its own base. So
            // snakelikeModuleNamePlural is MakePlural(MakeSnakelike(MakeSmallHump(name))), and
            // changing one helper shifts every name built on it.
            bigHumpModuleName = moduleCollection.moduleObject.name;
            smallHumpModuleName = MakeSmallHump(bigHumpModuleName);
            bigHumpModuleNamePlural = MakePlural(moduleCollection.moduleObject.name);
            snakelikeModuleName = MakeSnakelike(smallHumpModuleName);
            snakelikeModuleNamePlural = MakePlural(snakelikeModuleName);
            // DateTime.Now uses local time, so the stamped date follows the machine's time zone.
            todayDateTime = DateTime.Now.ToString("yyyy-MM-dd");

            // The names are computed even when nothing gets written. A module that is already
            // built, with fullBuild false, produces no files.
            if (fullBuild || moduleCollection.moduleObject.build == Module.BuildEnum.UnBuild)
            {
                // Feature files are written before the unit file. Both read the static names set
                // above.
                FullBuild(moduleCollection, setting, projectSrc);
            }
        }

        /// <summary>
        /// 完全构建
        /// </summary>
        /// <param name="moduleCollection"></param>
        /// <param name="setting"></param>
        /// <param name="projectSrc"></param>
        private static void FullBuild(ModuleCollection moduleCollection, Setting setting, string projectSrc)
        {
            // 创建功能测试文件
            CreateFeatureFiles(moduleCollection.moduleObject, setting, projectSrc);

            // 创建单元测试文件
            CreateUnitFiles(moduleCollection, setting, projectSrc);
        }

        /// <summary>
        /// Writes the Get, Store, Update and Delete test classes into tests\Feature\&lt;plural
        /// big-hump name&gt;. Each class sits in the namespace Tests\Feature\&lt;the same name&gt;,
        /// and each test's docblock carries the module description, the author and the date.
        /// </summary>
        private static void CreateFeatureFiles(ModuleObject moduleObject, Setting setting, string projectSrc)
        {
            // CreateDirectory also creates any missing parents and does nothing when the folder
            // already exists, so repeated builds reuse it.
            Directory.CreateDirectory(projectSrc + "\\tests\\Feature\\" + bigHumpModuleNamePlural);

            // The read tests call routes api.v1.<snake plural>.index and .show. Guests expect 401.
            // A signed-in user without rights expects 403 on show, or a 200 list that lacks the
            // record's id. An authorized user expects 200, with the list checked through
            // id_in_list.
            var getTestContent =
                "<?php\n\nnamespace Tests\\Feature\\" + bigHumpModuleNamePlural + ";\n\nuse App\\Models\\" +
                bigHumpModuleName + ";\nuse App\\Models\\User;\nuse Auth;\nuse Tests\\TestCase;\n\nclass Get" +
                bigHumpModuleNamePlural + "Test extends TestCase\n{\n\n    /**\n     * @test\n     * @description 未登录用户无法查看" +
                moduleObject.description + "列表\n     * @author " + setting.authorName + "\n     * @date " +
                todayDateTime + "\n     */\n    public function guests_cannot_get_" + snakelikeModuleNamePlural +
                "()\n    {\n        $this->withExceptionHandling();\n        Auth::login(create(User::class));\n        create(" +
                bigHumpModuleName + "::class, [], 2);\n\n        $this->get(route('api.v1." + snakelikeModuleNamePlural +
                ".index'))\n            ->assertStatus(401);\n    }\n\n    /**\n     * @test\n     * @description 未登录用户无法查看" +
                moduleObject.description + "\n     * @author " + setting.authorName + "\n     * @date " +
                todayDateTime + "\n     */\n    public function guests_cannot_get_" + snakelikeModuleName +
                "()\n    {\n        $this->withExceptionHandling();\n        Auth::login(create(User::class));\n        $" +
                smallHumpModuleName + " = create(" + bigHumpModuleName + "::class);\n\n        $this->get(route('api.v1." +
                snakelikeModuleNamePlural + ".show', $" + smallHumpModuleName +
                "->id))\n            ->assertStatus(401);\n    }\n\n    /**\n     * @test\n     * @description 未授权用户无法查看" +
                moduleObject.description + "列表\n     * @author " + setting.authorName + "\n     * @date " +
                todayDateTime + "\n     */\n    public function unauthorized_users_cannot_get_" +
                snakelikeModuleNamePlural +
                "()\n    {\n        $user = create(User::class);\n        $this->signIn($user);\n\n        $" +
                smallHumpModuleName + " = create(" + bigHumpModuleName + "::class);\n\n        $this->signIn()->get(route('api.v1." +
                snakelikeModuleNamePlural + ".index'))\n            ->assertStatus(200)\n            ->assertJsonMissing(['id' => $" +
                smallHumpModuleName +
                "->id]);\n    }\n\n    /**\n     * @test\n     * @description 未授权用户无法查看" + moduleObject.description +
                "\n     * @author " + setting.authorName + "\n     * @date " + todayDateTime + "\n     */\n    public function unauthorized_users_cannot_get_" +
                snakelikeModuleName + "()\n    {\n        $this->withExceptionHandling();\n\n        Auth::login(create(User::class));\n        $" +
                smallHumpModuleName + " = create(" + bigHumpModuleName + "::class);\n\n        $this->signIn()->get(route('api.v1." +
                snakelikeModuleNamePlural + ".show', $" + smallHumpModuleName +
                "->id))\n            ->assertStatus(403);\n    }\n\n    /**\n     * @test\n     * @description 已授权用户可以查看" +
                moduleObject.description + "列表\n     * @author " + setting.authorName + "\n     * @date " +
                todayDateTime + "\n     */\n    public function authorized_users_can_get_" + snakelikeModuleNamePlural +
                "()\n    {\n        $user = create(User::class);\n        $this->signIn($user);\n        $" +
                smallHumpModuleName + " = create(" + bigHumpModuleName + "::class);\n\n        $this->get(route('api.v1." +
                snakelikeModuleNamePlural + ".index'))\n            ->assertStatus(200)->assertJson(id_in_list($" +
                smallHumpModuleName +
                "->id));\n    }\n\n    /**\n     * @test\n     * @description 已授权用户可以查看" + moduleObject.description +
                "\n     * @author " + setting.authorName + "\n     * @date " + todayDateTime + "\n     */\n    public function authorized_users_can_get_" +
                snakelikeModuleName + "()\n    {\n        $user = create(User::class);\n        $this->signIn($user);\n        $" +
                smallHumpModuleName + " = create(" + bigHumpModuleName + "::class);\n\n        $this->get(route('api.v1." +
                snakelikeModuleNamePlural + ".show', $" + smallHumpModuleName +
                "->id))\n            ->assertStatus(200);\n    }\n\n}\n";
            // The file name Get<plural>Test.php matches the class name declared inside it; the
            // Store, Update and Delete files follow the same pattern.
            CreateNewFile(projectSrc + "\\tests\\Feature\\" + bigHumpModuleNamePlural + "\\Get" + bigHumpModuleNamePlural +
                          "Test.php", getTestContent);

            // The store tests post factory definition() data to .store. An authorized user expects
            // 201 and a matching row, with created_at and updated_at removed before
            // assertDatabaseHas and then checked absent with assertDatabaseMissing. Guests expect
            // 401.
            var storeTestContent =
                "<?php\n\nnamespace Tests\\Feature\\" + bigHumpModuleNamePlural + ";\n\nuse App\\Models\\" + bigHumpModuleName + ";\nuse Tests\\TestCase;\n\nclass Store" +
                bigHumpModuleNamePlural + "Test extends TestCase\n{\n\n    /**\n     * @test\n     * @description 已登录用户可以创建" + moduleObject.description + "\n     * @author " +
                setting.authorName + "\n     * @date " + todayDateTime + "\n     */\n    public function authorized_user_can_store_" + snakelikeModuleName +
                "()\n    {\n        $this->withExceptionHandling();\n        $" + smallHumpModuleName + "Data = " + bigHumpModuleName + "::factory()->definition();\n\n        $this->signIn()->post(route('api.v1." +
                snakelikeModuleNamePlural + ".store'), $" + smallHumpModuleName +
                "Data)\n                ->assertStatus(201);\n\n        // 加入或修改应正确数据\n        $missingData = [\n            'created_at' => $" + smallHumpModuleName + "Data['created_at'],\n            'updated_at' => $" +
                smallHumpModuleName + "Data['updated_at'],\n        ];\n        unset($" + smallHumpModuleName + "Data['created_at']);\n        unset($" + smallHumpModuleName +
                "Data['updated_at']);\n\n        $this->assertDatabaseHas('" + snakelikeModuleNamePlural + "', $" + smallHumpModuleName + "Data);\n        $this->assertDatabaseMissing('" +
                snakelikeModuleNamePlural + "', $missingData);\n\n    }\n\n    /**\n     * @test\n     * @description 未登录用户不能创建" + moduleObject.description + "\n     * @author " +
                setting.authorName + "\n     * @date " + todayDateTime + "\n     */\n    public function guests_cannot_store_" + snakelikeModuleName + "()\n    {\n        $this->withExceptionHandling();\n\n        $" +
                smallHumpModuleName + "Data = " + bigHumpModuleName + "::factory()->definition();\n\n        $this->post(route('api.v1." + snakelikeModuleNamePlural +
                ".store'), $" + smallHumpModuleName + "Data)\n            ->assertStatus(401);\n    }\n\n//    /**\n//     * @test\n//     * @description 必填项\n//     * @author " +
                setting.authorName + "\n//     * @date " + todayDateTime + "\n//     */\n//    public function content_is_required_to_store_" + snakelikeModuleName + "()\n//    {\n//        $this->withExceptionHandling();\n//\n//        $this->signIn();\n//\n//        $" +
                smallHumpModuleName + "Data = " + bigHumpModuleName + "::factory()->definition();\n//        $" + smallHumpModuleName + "Data['name'] = null;\n//\n//        $this->post(route('api.v1." +
                snakelikeModuleNamePlural + ".store'), $" + smallHumpModuleName + "Data)->assertStatus(422);\n//    }\n    }\n    ";
            CreateNewFile(projectSrc + "\\tests\\Feature\\" + bigHumpModuleNamePlural + "\\Store" + bigHumpModuleNamePlural + "Test.php",
                storeTestContent);

            // The update tests put fresh factory data to .update with the record id. An authorized
            // user expects 201, a guest expects 401, and a second signed-in user expects 403.
            var updateTestContent =
                "<?php\n\nnamespace Tests\\Feature\\" + bigHumpModuleNamePlural + ";\n\nuse App\\Models\\" + bigHumpModuleName + ";\nuse App\\Models\\User;\nuse Auth;\nuse Tests\\TestCase;\n\nclass Update" +
                bigHumpModuleNamePlural + "Test extends TestCase\n{\n\n    /**\n     * @test\n     * @description 已授权用户可以修改" + moduleObject.description + "\n     * @author " + setting.authorName +
                "\n     * @date " + todayDateTime + "\n     */\n    public function authorized_user_can_update_" + snakelikeModuleName +
                "()\n    {\n        $user = create(User::class);\n        $this->signIn($user);\n\n        $" + smallHumpModuleName + " = create(" + bigHumpModuleName + "::class);\n        $" + smallHumpModuleName +
                "Data = " + bigHumpModuleName + "::factory()->definition();\n\n        $this->withExceptionHandling()->put(route('api.v1." + snakelikeModuleNamePlural + ".update', $" + smallHumpModuleName +
                "->id), $" + smallHumpModuleName + "Data)\n            ->assertStatus(201);\n    }\n\n    /**\n     * @test\n     * @description 未登录用户不能修改" + moduleObject.description + "\n     * @author " +
                setting.authorName + "\n     * @date " + todayDateTime + "\n     */\n    public function guests_cannot_update_" + snakelikeModuleName + "()\n    {\n        Auth::login(create(User::class));\n\n        $" +
                smallHumpModuleName + " = create(" + bigHumpModuleName + "::class);\n        $" + smallHumpModuleName + "Data = " + bigHumpModuleName + "::factory()->definition();\n\n        $this->withExceptionHandling()->put" +
                "(route('api.v1." + snakelikeModuleNamePlural + ".update', $" + smallHumpModuleName + "->id), $" + smallHumpModuleName +
                "Data)\n            ->assertStatus(401);\n    }\n\n    /**\n     * @test\n     * @description 未授权用户无法修改" + moduleObject.description + "\n     * @author " + setting.authorName +
                "\n     * @date " + todayDateTime + "\n     */\n    public function unauthorized_user_cannot_update_" + snakelikeModuleName + "()\n    {\n        $user = create(User::class);\n        $this->withExceptionHandling()->signIn($user);\n\n        $" +
                smallHumpModuleName + " = create(" + bigHumpModuleName + "::class);\n        $" + smallHumpModuleName + "Data = " + bigHumpModuleName +
                "::factory()->definition();\n\n        $this->signIn()->put(route('api.v1." + snakelikeModuleNamePlural + ".update', $" + smallHumpModuleName + "->id), $" +
                smallHumpModuleName + "Data)\n            ->assertStatus(403);\n    }\n\n\n//    /**\n//     * @test\n//     * @description content 无法修改\n//     * @author " + setting.authorName +
                "\n//     * @date " + todayDateTime + "\n//     */\n//    public function " + snakelikeModuleName + "_cannot_update_content()\n//    {\n//        $user = create(User::class);\n//        $this->withExceptionHandling()->signIn();\n//\n//        $" +
                smallHumpModuleName + " = create(" + bigHumpModuleName + "::class);\n//        $" + smallHumpModuleName + "Data = " + bigHumpModuleName +
                "::factory()->definition();\n//\n//        $this->put(route('api.v1." + snakelikeModuleNamePlural + ".update', $" + smallHumpModuleName + "->id), [\n//            'content'   => $" +
                smallHumpModuleName + "Data['content'],\n//        ])->assertStatus(200)\n//            ->assertDontSee($" + smallHumpModuleName + "Data['content']);\n//    }\n}\n";
            CreateNewFile(projectSrc + "\\tests\\Feature\\" + bigHumpModuleNamePlural + "\\Update" + bigHumpModuleNamePlural + "Test.php", updateTestContent);

            // The delete tests call .destroy. Guests expect 401 and another user expects 403. The
            // owner's record is created with user_id set to auth()->id(), and the owner expects
            // 204 plus a soft-deleted row. The generated tests therefore assume the model has a
            // user_id column and uses soft deletes.
            var deleteTestContent =
                "<?php\n\nnamespace Tests\\Feature\\" + bigHumpModuleNamePlural + ";\n\nuse App\\Models\\" + bigHumpModuleName + ";\nuse App\\Models\\User;\nuse Auth;\nuse Tests\\TestCase;\n\nclass Delete" +
                bigHumpModuleNamePlural + "Test extends TestCase\n{\n\n    /**\n     * @test\n     * @description 未登录用户无法删除" + moduleObject.description + "\n     * @author " +
                setting.authorName + "\n     * @date " + todayDateTime + "\n     */\n    public function guests_cannot_delete_" + snakelikeModuleName + "()\n    {\n        $user = create(User::class);\n        Auth::login($user);\n        $" +
                smallHumpModuleName + " = create(" + bigHumpModuleName + "::class);\n\n        $this->withExceptionHandling()->delete(route('api.v1." + snakelikeModuleNamePlural +
                ".destroy', $" + smallHumpModuleName + "->id))\n            ->assertStatus(401);\n    }\n\n    /**\n     * @test\n     * @description 未授权用户无法删除" +
                moduleObject.description + "\n     * @author " + setting.authorName + "\n     * @date " + todayDateTime + "\n     */\n    public function unauthorized_users_cannot_delete_" +
                snakelikeModuleName + "()\n    {\n        $user = create(User::class);\n        $this->signIn($user);\n\n        $" + smallHumpModuleName + " = create(" + bigHumpModuleName + "::class);\n\n        $this->withExceptionHandling()" +
                "->signIn()->delete(route('api.v1." + snakelikeModuleNamePlural + ".destroy', $" + smallHumpModuleName + "->id))\n            ->assertStatus(403);\n    }\n\n    /**\n     * @test\n     * @description 已登录用户可以删除" +
                moduleObject.description + "\n     * @author " + setting.authorName + "\n     * @date " + todayDateTime + "\n     */\n    public function authorized_users_can_delete_" +
                snakelikeModuleName + "()\n    {\n        $user = create(User::class);\n        $this->signIn($user);\n\n        $" + smallHumpModuleName + " = create(" +
                bigHumpModuleName + "::class, ['user_id' => auth()->id()]);\n        $this->withExceptionHandling()->delete(route('api.v1." + snakelikeModuleNamePlural + ".destroy', $" + smallHumpModuleName +
                "->id))\n            ->assertStatus(204);\n        $this->assertSoftDeleted('" + snakelikeModuleNamePlural + "', ['id'=>$" + smallHumpModuleName + "->id]);\n    }\n}\n";
            CreateNewFile(projectSrc + "\\tests\\Feature\\" + bigHumpModuleNamePlural + "\\Delete" + bigHumpModuleNamePlural + "Test.php", deleteTestContent);
        }

        /// <summary>
        /// Builds one unit test class as a single string: the header, then one relation test per
        /// relation object, then a pagination test that closes the class. The whole string is
        /// written in one file write at the end.
        /// </summary>
        private static void CreateUnitFiles(ModuleCollection moduleCollection, Setting setting, string projectSrc)
        {
            // Unit tests go flat into tests\Unit rather than a per-module folder, so the file path
            // depends only on the big-hump module name.
            Directory.CreateDirectory(projectSrc + "\\tests\\Unit\\");

            // The header leaves the class body open. Every later append adds methods inside it,
            // and the final append supplies the closing brace.
            var unitContent = "<?php\n\nnamespace Tests\\Unit;\n\nuse App\\Models\\" + bigHumpModuleName + ";\nuse Tests\\TestCase;\n\nclass " +
                              bigHumpModuleName + "Test extends TestCase\n{\n    ";

            // In RealRelation mode, each relation type maps to its own template. In any other
            // mode, every relation is tested as a through relation that is linked with middleSync.
            if (setting.moduleRelationType == Setting.ModuleRelationTypeEnum.RealRelation)
            {
                // The lambda captures the unitContent variable itself, so reassigning it inside
                // ForEach builds up the same local string across iterations.
                moduleCollection.relationObjects.ForEach(ro =>
                {
                    unitContent = unitContent + "\n    /**\n     * @test\n     * @description " + ro.aimModuleObject.name + "\n     * @author " +
                                  setting.authorName + "\n     * @date " + todayDateTime + "\n     */";

                    // Each case appends a method directly after its docblock, and that docblock's
                    // description is only the related module's name.
                    switch (ro.type)
                    {
                        case Relation.TypeEnum.BelongsTo:
                            unitContent += GetRelationBelongsToTestString(ro.aimModuleObject.name);
                            break;
                        case Relation.TypeEnum.HasMany:
                            unitContent += GetRelationHasManyTestString(ro.aimModuleObject.name);
                            break;
                        case Relation.TypeEnum.BelongsToMany:
                            unitContent += GetRelationBelongsToManyTestString(ro.aimModuleObject.name);
                            break;
                        case Relation.TypeEnum.HasOne:
                            unitContent += GetRelationHasOneTestString(ro.aimModuleObject.name);
                            break;
                        case Relation.TypeEnum.HasManyThrough:
                            unitContent += GetRelationHasManyThroughTestString(ro.aimModuleObject.name);
                            break;
                        case Relation.TypeEnum.HasOneThrough:
                            unitContent += GetRelationHasOneThroughTestString(ro.aimModuleObject.name);
                            break;
                    }
                });
            }
            else
            {
                // Here BelongsTo, HasOne and HasOneThrough all use the HasOneThrough template.
                // HasMany, BelongsToMany and HasManyThrough use the HasManyThrough template.
                moduleCollection.relationObjects.ForEach(ro =>
                {
                    // The description adds the relation type's name, because the generated method
                    // name only ever shows has_one_through or has_many_through.
                    unitContent = unitContent + "\n    /**\n     * @test\n     * @description " + ro.aimModuleObject.name + " " + ro.type.ToString()
                                  + "\n     * @author " + setting.authorName + "\n     * @date " + todayDateTime + "\n     */";
                    switch (ro.type)
                    {
                        case Relation.TypeEnum.BelongsTo:
                            unitContent += GetRelationHasOneThroughTestString(ro.aimModuleObject.name);
                            break;
                        case Relation.TypeEnum.HasMany:
                            unitContent += GetRelationHasManyThroughTestString(ro.aimModuleObject.name);
                            break;
                        case Relation.TypeEnum.BelongsToMany:
                            unitContent += GetRelationHasManyThroughTestString(ro.aimModuleObject.name);
                            break;
                        case Relation.TypeEnum.HasOne:
                            unitContent += GetRelationHasOneThroughTestString(ro.aimModuleObject.name);
                            break;
                        case Relation.TypeEnum.HasManyThrough:
                            unitContent += GetRelationHasManyThroughTestString(ro.aimModuleObject.name);
                            break;
                        case Relation.TypeEnum.HasOneThrough:
                            unitContent += GetRelationHasOneThroughTestString(ro.aimModuleObject.name);
                            break;
                    }
                });
            }

            // This is appended even when there are no relation objects. It asserts that
            // getList(request()) on a created record returns a LengthAwarePaginator, so the
            // generated model is expected to provide getList.
            unitContent = unitContent + 
                          "\n    /**\n     * @test\n     * @description 分页查询\n     * @author " + setting.authorName + "\n     * @date " +
                          todayDateTime + "\n     */\n    public function " + snakelikeModuleName +
                          "_can_paginate()\n    {\n        $" + smallHumpModuleName + " = create(" + bigHumpModuleName +
                          "::class);\n        $this->assertInstanceOf('Illuminate\\Pagination\\LengthAwarePaginator', $" +
                          smallHumpModuleName + "->getList(request()));\n    }\n}\n\n";

            // The unit file is only written inside FullBuild, so it is regenerated together with
            // the feature files.
            CreateNewFile(projectSrc + "\\tests\\Unit\\" + bigHumpModuleName + "Test.php", unitContent);
        }

        /// <summary>
        /// Creates the related model under \App\Models, then creates the module with '&lt;snake
        /// related&gt;_id' pointing at it. It checks that the relation method returns a BelongsTo
        /// and that the loaded relation has the related id. The relation's snake form is taken from
        /// relationName directly, not from its small-hump form as the module's snake form is.
        /// </summary>
        private static string GetRelationBelongsToTestString(string relationName)
        {
            var smallHumpRelationName = MakeSmallHump(relationName);
            var snakelikeRelationName = MakeSnakelike(relationName);

            return "\n    public function " + snakelikeModuleName + "_belongs_to_" + snakelikeRelationName +
                   "()\n    {\n        $" + smallHumpRelationName + " = create(\\App\\Models\\" + relationName +
                   "::class);\n        $" + smallHumpModuleName + " = create(" + bigHumpModuleName + "::class, ['" +
                   MakeSnakelike(relationName) + "_id' => $" + smallHumpRelationName +
                   "->id]);\n        $this->assertInstanceOf('Illuminate\\Database\\Eloquent\\Relations\\BelongsTo', $" +
                   smallHumpModuleName + "->" + MakeSnakelike(relationName) + "());\n        $this->assertEquals($" +
                   smallHumpModuleName + "->" + MakeSnakelike(relationName) + "->id, $" + smallHumpRelationName +
                   "->id);\n    }";
        }

        /// <summary>
        /// Only the relation type is asserted, and no related records are created. Both the test
        /// name and the relation method call use the plural snake name.
        /// </summary>
        private static string GetRelationHasManyTestString(string relationName)
        {
            var smallHumpPluralRelationName = MakePlural(MakeSmallHump(relationName));
            var snakelikePluralRelationName = MakePlural(MakeSnakelike(relationName));
            return "\n    public function " + snakelikeModuleName + "_has_many_" + snakelikePluralRelationName + "()\n    {\n        $" +
                   smallHumpModuleName + " = create(" + bigHumpModuleName + "::class);\n        $this->assertInstanceOf('Illuminate\\Database\\Eloquent\\Relations\\HasMany', $" +
                   smallHumpModuleName + "->" + snakelikePluralRelationName + "());\n    }";
        }

        private static string GetRelationBelongsToManyTestString(string relationName)
        {
            var smallHumpPluralRelationName = MakePlural(MakeSmallHump(relationName));
            var snakelikePluralRelationName = MakePlural(MakeSnakelike(relationName));

            return "\n    public function " + snakelikeModuleName + "_belongs_to_many_" + snakelikePluralRelationName + "()\n    {\n        $" +
                   smallHumpModuleName + " = create(" + bigHumpModuleName + "::class);\n        $this->assertInstanceOf('Illuminate\\Database\\Eloquent\\Relations\\BelongsToMany', $" +
                   smallHumpModuleName + "->" + snakelikePluralRelationName + "());\n    }";
        }

        /// <summary>
        /// The test name uses the plural snake name, but the relation method it calls uses the
        /// singular one. For relation name N, the call is MakeSnakelike(N) and the function name
        /// ends in MakePlural(MakeSnakelike(N)).
        /// </summary>
        private static string GetRelationHasOneTestString(string relationName)
        {
            var smallHumpPluralRelationName = MakePlural(MakeSmallHump(relationName));
            var snakelikeRelationName = MakeSnakelike(relationName);
            var snakelikePluralRelationName = MakePlural(snakelikeRelationName);

            return "\n    public function " + snakelikeModuleName + "_has_one_" + snakelikePluralRelationName + "()\n    {\n        $" +
                   smallHumpModuleName + " = create(" + bigHumpModuleName + "::class);\n        $this->assertInstanceOf('Illuminate\\Database\\Eloquent\\Relations\\HasOne', $" +
                   smallHumpModuleName + "->" + snakelikeRelationName + "());\n    }";
        }
        

        /// <summary>
        /// After the type check, it creates five related records, links them with middleSync, and
        /// expects the plural relation to count 5. The 5 passed to create and the asserted 5 must
        /// change together.
        /// </summary>
        private static string GetRelationHasManyThroughTestString(string relationName)
        {
            var smallHumpPluralRelationName = MakePlural(MakeSmallHump(relationName));
            var snakelikePluralRelationName = MakePlural(MakeSnakelike(relationName));

            return "\n    public function " + snakelikeModuleName + "_has_many_through_" + snakelikePluralRelationName + "()\n    {\n        $" +
                    smallHumpModuleName + " = create(" + bigHumpModuleName + "::class);\n        $this->assertInstanceOf('Illuminate\\Database\\Eloquent\\Relations\\HasManyThrough', $" +
                    smallHumpModuleName + "->" + snakelikePluralRelationName + "());\n        $" + smallHumpPluralRelationName + " = create(\\App\\Models\\" +
                    relationName + "::class, [], 5);\n        $" + smallHumpModuleName + "->middleSync($" + smallHumpPluralRelationName + ");\n        $this->assertEquals($" +
                    smallHumpModuleName + "->" + snakelikePluralRelationName + "->count(), 5);\n    }";
        }

        /// <summary>
        /// Creates one related record, links it with middleSync, and expects the singular
        /// relation's id to match it. Both assertions go through the singular snake method, while
        /// the test name uses the plural.
        /// </summary>
        private static string GetRelationHasOneThroughTestString(string relationName)
        {
            var smallHumpRelationName = MakeSmallHump(relationName);
            var smallHumpPluralRelationName = MakePlural(smallHumpRelationName);
            var snakelikeRelationName = MakeSnakelike(relationName);
            var snakelikePluralRelationName = MakePlural(snakelikeRelationName);

            return "\n    public function " + snakelikeModuleName + "_has_one_through_" + snakelikePluralRelationName + "()\n    {\n        $" +
                   smallHumpModuleName + " = create(" + bigHumpModuleName + "::class);\n        $this->assertInstanceOf('Illuminate\\Database\\Eloquent\\Relations\\HasOneThrough', $" +
                   smallHumpModuleName + "->" + snakelikeRelationName + "());\n        $" + smallHumpRelationName + " = create(\\App\\Models\\" + relationName +
                   "::class);\n        $" + smallHumpModuleName + "->middleSync($" + smallHumpRelationName + ");\n        $this->assertEquals($" + smallHumpModuleName + "->" +
                   snakelikeRelationName + "->id, $" + smallHumpRelationName + "->id);\n    }";
        }
    }
}
