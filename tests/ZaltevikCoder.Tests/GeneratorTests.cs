/*
 * Tests the Laravel code generators end to end. Each test builds the sample Order module into its
 * own temporary folder, reads the written PHP, migration and API files back, and checks exact
 * fragments, including text that must sit directly before an insertion marker. Full-build tests
 * check what the generators write from scratch under both relation settings. Incremental tests
 * mark parts as built, add a field or relation, build again with fullBuild false, and check that
 * only the new pieces are inserted. The aliases make Migration and Model name the generators in
 * Build.Laravel.Windows, and a last test drives git through CommandRunner.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Build.Laravel.Windows;
using Build.OS.Windows;
using Models;
using Xunit;
using Migration = Build.Laravel.Windows.Migration;
using Model = Build.Laravel.Windows.Model;

namespace ZaltevikCoder.Tests
{
    /// <summary>
    /// Each generator through its public Build, in the order Main.WindowsBuildModule calls them. The generators join
    /// paths with backslashes, so on Linux each file stands in the test folder under the whole name the code gives it.
    /// </summary>
    public class GeneratorTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own empty temporary
        /// folder; nothing here deletes it afterwards.
        /// </summary>
        private readonly string _root = Directory.CreateTempSubdirectory().FullName;

        /// <summary>
        /// Every generator receives this as the project source path, so all generated files go
        /// under it.
        /// </summary>
        private string Src => Path.Combine(_root, "shop");

        /// <summary>
        /// The path argument starts with a backslash, as the generators' own names do. Src + path
        /// therefore gives the exact name they wrote, e.g. Src + "\app\Models\Order.php".
        /// </summary>
        private string Read(string path) => File.ReadAllText(Src + path);

        /// <summary>
        /// Migration names carry a timestamp, so the file is found by pattern. The flat name must
        /// start with the project's migrations path, then four, two, two and six digits joined by
        /// underscores, and must end with the suffix. Assert.Single fails when zero or several
        /// files match.
        /// </summary>
        private string ReadMigration(string suffix) =>
            File.ReadAllText(Assert.Single(Directory.GetFiles(_root), f => Regex.IsMatch(Path.GetFileName(f), @"^shop\\database\\migrations\\\d{4}_\d\d_\d\d_\d{6}_") && f.EndsWith(suffix)));

        /// <summary>
        /// Looser than ReadMigration: any file in the root with that ending counts, so it can show
        /// that a migration was or was not written.
        /// </summary>
        private bool HasMigration(string suffix) => Directory.GetFiles(_root).Any(f => f.EndsWith(suffix));

        /// <summary>Each shipped template file, from where the program reads it once the host has moved the data folder, at the path the generators insert into.</summary>
        private void PutTemplates()
        {
            // With dataPath moved into the test folder, the templates are still found, because
            // streamingAssetsPath keeps pointing at the program's own folder.
            UnityEngine.Application.dataPath = _root;
            var templates = Path.Combine(UnityEngine.Application.streamingAssetsPath, "Laravel", "CodeTemplate");
            // Each template's relative path has its slashes turned into backslashes and gets Src
            // in front, so it lands under the same flat name the generators read and insert into.
            // Only the first test copies templates.
            foreach (var file in Directory.GetFiles(templates, "*", SearchOption.AllDirectories))
                File.Copy(file, Src + "\\" + Path.GetRelativePath(templates, file).Replace('/', '\\'));
        }

        /// <summary>
        /// Checks adjacency, not mere presence: inserted must end exactly where the tag begins,
        /// e.g. "'paid_at', 'note', " directly followed by "];//&lt;------ fillable↑".
        /// </summary>
        private static void AssertBefore(string content, string inserted, string tag) => Assert.Contains(inserted + tag, content);

        /// <summary>
        /// Inside this class the simple name Setting resolves to this method, so callers reach the
        /// enum through Models.Setting.
        /// </summary>
        private static Setting Setting(Setting.ModuleRelationTypeEnum relationType) =>
            new Setting { authorName = "Ann", moduleRelationType = relationType };

        /// <summary>
        /// The build state is left unset here; the incremental tests set BuildOver on the fields
        /// they want treated as already built.
        /// </summary>
        private static FieldObject NewField(string name, string description, Field.TypeEnum type) =>
            new FieldObject { name = name, description = description, type = type };

        /// <summary>
        /// The target module's description is its name plus "s", so "User" gives "Users", which the
        /// migrations show in the comment 'Users ID'.
        /// </summary>
        private static RelationObject NewRelation(ModuleObject module, string aim, Relation.TypeEnum type) => new RelationObject
        {
            moduleObject = module, aimModuleObject = new ModuleObject { name = aim, description = aim + "s" }, original = true, type = type
        };

        /// <summary>
        /// A new collection on each call, so a test may change it freely. The fields cover primary,
        /// string, tiny integer, storage, datetime, timestamps and soft delete; the relations are
        /// BelongsTo User and BelongsToMany Tag.
        /// </summary>
        private static ModuleCollection Order()
        {
            // The same ModuleObject is the collection's module and each relation's source, so
            // setting its build state affects both.
            var order = new ModuleObject { id = 1, name = "Order", description = "订单" };
            return new ModuleCollection
            {
                moduleObject = order,
                fieldObjects = new List<FieldObject>
                {
                    NewField("id", "主键", Field.TypeEnum.Primary),
                    NewField("title", "标题", Field.TypeEnum.String),
                    NewField("status", "状态", Field.TypeEnum.TinyInteger),
                    NewField("cover", "封面", Field.TypeEnum.Storage),
                    NewField("paid_at", "支付时间", Field.TypeEnum.Datetime),
                    NewField("timestamps", "创建日期 & 更新日期", Field.TypeEnum.Timestamps),
                    NewField("deleted_at", "软删除", Field.TypeEnum.SoftDelete),
                },
                relationObjects = new List<RelationObject>
                {
                    NewRelation(order, "User", Relation.TypeEnum.BelongsTo),
                    NewRelation(order, "Tag", Relation.TypeEnum.BelongsToMany),
                }
            };
        }

        /// <summary>
        /// Runs every generator on one module with fullBuild true. Some generators take only the
        /// module object, and OpenApi takes no build flag.
        /// </summary>
        private void BuildAll(ModuleCollection collection, Setting setting)
        {
            Model.Build(collection, setting, true, Src);
            Observer.Build(collection, true, Src);
            Resource.Build(collection, true, Src);
            Collection.Build(collection.moduleObject, true, Src);
            Controller.Build(collection.moduleObject, setting, true, Src);
            Request.Build(collection, setting, true, Src);
            Rule.Build(collection.moduleObject, true, Src);
            Policy.Build(collection.moduleObject, true, Src);
            Route.Build(collection.moduleObject, true, Src);
            Migration.Build(collection, setting, true, Src);
            Seeder.Build(collection.moduleObject, true, Src);
            Factory.Build(collection, setting, true, Src);
            Test.Build(collection, setting, true, Src);
            // OpenApi writes docs\project_api.yaml, which the first test checks last.
            OpenApi.Build(collection, Src);
        }

        /// <summary>
        /// Under AllForMiddle, both relations are expected to go through pivot models. BelongsTo
        /// User becomes HasOneThrough via Pivots\OrderUser, and BelongsToMany Tag becomes
        /// HasManyThrough. Pivot classes and migrations are also expected for User, Tag and the
        /// storage field cover.
        /// </summary>
        [Fact]
        public void FullBuildWritesEachFileFromTheModule()
        {
            PutTemplates();
            BuildAll(Order(), Setting(Models.Setting.ModuleRelationTypeEnum.AllForMiddle));

            var model = Read(@"\app\Models\Order.php");
            Assert.Contains("class Order extends Model", model);
            // Only the four writable fields appear; id, timestamps and deleted_at are left out.
            // The list keeps a trailing comma and space before the bracket.
            Assert.Contains("protected $fillable = ['title', 'status', 'cover', 'paid_at', ];//<------ fillable↑", model);
            Assert.Contains("'paid_at'    => 'datetime',", model);
            // The tiny-integer status field yields STATUS_CODE constants. The request, migration,
            // resource and API definitions below refer to them.
            Assert.Contains("const STATUS_CODE_NORMAL = 1;", model);
            Assert.Contains("public function user(): \\Illuminate\\Database\\Eloquent\\Relations\\HasOneThrough", model);
            Assert.Contains("User::class, Pivots\\OrderUser::class,", model);
            Assert.Contains("public function tags(): \\Illuminate\\Database\\Eloquent\\Relations\\HasManyThrough", model);
            Assert.Contains("with(['user', 'tags'])->coderOrder()", model);
            Assert.Contains("class OrderUser extends Pivot", Read(@"\app\Models\Pivots\OrderUser.php"));
            Assert.Contains("class OrderTag extends Pivot", Read(@"\app\Models\Pivots\OrderTag.php"));
            Assert.Contains("class OrderCoverResourceStorage extends Pivot", Read(@"\app\Models\Pivots\OrderCoverResourceStorage.php"));

            Assert.Contains("$order->usedStorage('cover_id');", Read(@"\app\Observers\OrderObserver.php"));
            AssertBefore(Read(@"\app\Providers\ObserverProvider.php"),
                "\\App\\Models\\Order::observe(\\App\\Observers\\OrderObserver::class);\n", "//<------ observer↑");

            var resource = Read(@"\app\Http\Resources\OrderResource.php");
            Assert.Contains("'user' => new UserResource($this->whenLoaded('user')),", resource);
            Assert.Contains("'tags' => TagResource::collection($this->whenLoaded('tags')),", resource);
            Assert.Contains("'status_name' => Order::getStatusName()[$this->status],", resource);
            Assert.Contains("'paid_at_diff' => $this->paid_at ? $this->paid_at->diffForHumans() : '',", resource);

            var collection = Read(@"\app\Http\Resources\Collections\OrdersCollection.php");
            Assert.Contains("use Illuminate\\Http\\Resources\\Json\\ResourceCollection;", collection);
            Assert.Contains("class OrdersCollection extends ResourceCollection", collection);
            var controller = Read(@"\app\Http\Controllers\Api\OrdersController.php");
            Assert.Contains("class OrdersController extends Controller", controller);
            Assert.Contains("$this->authorize('view', $order);", controller);
            Assert.Contains("@author Ann", controller);
            Assert.Contains("Order::create(array_filter($request->all(), function ($value) { return $value !== null; }));", controller);

            var request = Read(@"\app\Http\Requests\Api\OrderRequest.php");
            Assert.Contains("'user_id' => ['required', 'integer', 'exists:users,id'],", request);
            Assert.Contains("'status' => ['sometimes', 'nullable', 'integer', Rule::in(Order::STATUS_CODE_NORMAL, Order::STATUS_CODE_CLOSE, )],", request);
            Assert.Contains("'cover_id' => 'sometimes|nullable|integer|exists:resource_storages,id',", request);
            Assert.Contains("'id' => 'required|integer|exists:orders,id',", request);

            Assert.Contains("class CheckOrderIdToOrder implements Rule", Read(@"\app\Rules\CheckOrderIdToOrder.php"));
            Assert.Contains("public function view(?User $user, Order $order): bool", Read(@"\app\Policies\OrderPolicy.php"));
            AssertBefore(Read(@"\routes\api.php"),
                "Route::resource('orders', \\App\\Http\\Controllers\\Api\\OrdersController::class)->only(['index', 'show', 'store', 'update', 'destroy']);\n                ",
                "//<------ route api↑");

            var migration = ReadMigration("_create_orders_table.php");
            Assert.Contains("Schema::create('orders', function (Blueprint $table) {", migration);
            Assert.Contains("$table->tinyInteger('status')->default(Order::STATUS_CODE_NORMAL)->index()->comment('状态');", migration);
            Assert.Contains("$table->bigInteger('cover_id')->default(0)->comment('封面');", migration);
            Assert.Contains("$table->softDeletes();", migration);
            // Under AllForMiddle the user_id column is expected in the order_user pivot table, not
            // in orders.
            Assert.Contains("$table->bigInteger('user_id')->index('u_index')->comment('Users ID');", ReadMigration("_create_order_user_table.php"));
            Assert.Contains("Schema::create('order_tag'", ReadMigration("_create_order_tag_table.php"));
            Assert.Contains("Schema::create('order_cover_resource_storage'", ReadMigration("_create_order_cover_resource_storage_table.php"));

            Assert.Contains("Order::factory(50)->create();", Read(@"\database\seeders\OrdersSeeder.php"));
            AssertBefore(Read(@"\database\seeders\DatabaseSeeder.php"), "$this->call(OrdersSeeder::class);", "//<------ databaseSeeder↑");
            var factory = Read(@"\database\factories\OrderFactory.php");
            Assert.Contains("use Illuminate\\Database\\Eloquent\\Factories\\Factory;", factory);
            Assert.Contains("class OrderFactory extends Factory", factory);
            Assert.Contains("'cover_id' => rand(1, 50),", factory);
            Assert.Contains("'paid_at' => $this->faker->dateTime(),", factory);

            Assert.Contains("public function guests_cannot_get_orders()", Read(@"\tests\Feature\Orders\GetOrdersTest.php"));
            var unit = Read(@"\tests\Unit\OrderTest.php");
            Assert.Contains("public function order_has_one_through_users()", unit);
            Assert.Contains("public function order_has_many_through_tags()", unit);

            var api = Read(@"\docs\project_api.yaml");
            // The API file grows by insertion before the tags, paths, parameters and definitions
            // markers, so each block is checked against its marker.
            AssertBefore(api, "\n  - name: Order\n    description: 订单", "#<------ tags↑");
            Assert.Contains("\n  /orders:\n    get:", api);
            Assert.Contains("\n  /orders/{id}:\n    parameters:\n      - name: id\n        in: path\n        type: integer\n        required: true\n    get:", api);
            AssertBefore(api, "\n              res: 0\n              mes: 1", "#<------ paths↑");
            AssertBefore(api, "      - 9: 取消", "#<------ parameters↑");
            Assert.Contains("\n  OrderStatus:\n    name: status\n", api);
            Assert.Contains("\n  Order:\n    description: 订单\n    type: object\n", api);
            Assert.Contains("\n      user:\n        $ref: \"#/definitions/User\"\n      tags:\n        type: array\n        items:\n          $ref: \"#/definitions/Tag\"", api);
            // Split yields one more piece than there are occurrences, so subtracting one counts
            // them. The sample cover value must appear exactly three times.
            Assert.Equal(3, api.Split("\n              cover: http://hangzhou.oss.aliyun.com/").Length - 1);
            AssertBefore(api, "\n  OrderStatusEnum:\n    description: |\n      订单状态\n      - 1: 正常\n      - 9: 关闭\n    type: integer", "#<------ definitions↑");
        }

        /// <summary>
        /// The module gains a HasOneThrough GiftCard relation and is built with RealRelation.
        /// Relations are expected to be real Eloquent relations, and user_id moves into the orders
        /// table and its fillable list. The User pivot and its migration must not exist, while
        /// BelongsToMany still needs the order_tag pivot.
        /// </summary>
        [Fact]
        public void FullBuildWithRealRelationsWritesTheRelationsThemselves()
        {
            var collection = Order();
            collection.relationObjects.Add(NewRelation(collection.moduleObject, "GiftCard", Relation.TypeEnum.HasOneThrough));
            var setting = Setting(Models.Setting.ModuleRelationTypeEnum.RealRelation);
            Model.Build(collection, setting, true, Src);
            Migration.Build(collection, setting, true, Src);
            Factory.Build(collection, setting, true, Src);
            Test.Build(collection, setting, true, Src);

            var model = Read(@"\app\Models\Order.php");
            Assert.Contains("protected $fillable = ['user_id', 'title',", model);
            Assert.Contains("public function user(): \\Illuminate\\Database\\Eloquent\\Relations\\BelongsTo", model);
            Assert.Contains("return $this->belongsToMany(Tag::class);", model);
            Assert.False(File.Exists(Src + @"\app\Models\Pivots\OrderUser.php"));
            Assert.True(File.Exists(Src + @"\app\Models\Pivots\OrderTag.php"));
            Assert.False(HasMigration("_create_order_user_table.php"));
            Assert.True(HasMigration("_create_order_tag_table.php"));
            Assert.Contains("$table->bigInteger('user_id')->index()->default(0)->comment('Users ID');", ReadMigration("_create_orders_table.php"));
            // Line endings are exact here: generated fragments use "\r\n", so any change in
            // newline style breaks these assertions.
            Assert.Contains("'user_id' => function () {\r\n                return \\App\\Models\\User::factory()->create()->id;", Read(@"\database\factories\OrderFactory.php"));
            var unit = Read(@"\tests\Unit\OrderTest.php");
            Assert.Contains("public function order_belongs_to_user()", unit);
            Assert.Contains("$user = create(\\App\\Models\\User::class);", unit);
            Assert.Contains("public function order_belongs_to_many_tags()", unit);
            // GiftCard is expected to appear as the snake-case property gift_card and the variable
            // $giftCard.
            Assert.Contains("$this->assertEquals($order->gift_card->id, $giftCard->id);", unit);
        }

        /// <summary>
        /// Removes every field except primary, timestamps and soft delete, leaving nothing
        /// fillable. The empty list must still be written as [] before its marker.
        /// </summary>
        [Fact]
        public void FullBuildOfAModuleWithNothingFillableWritesAnEmptyFillable()
        {
            var collection = Order();
            collection.fieldObjects.RemoveAll(f => f.type != Field.TypeEnum.Primary && f.type != Field.TypeEnum.Timestamps && f.type != Field.TypeEnum.SoftDelete);
            Model.Build(collection, Setting(Models.Setting.ModuleRelationTypeEnum.AllForMiddle), true, Src);

            Assert.Contains("protected $fillable = [];//<------ fillable↑", Read(@"\app\Models\Order.php"));
        }

        [Fact]
        public void IncrementalBuildAddsOnlyTheNewFieldAndRelation()
        {
            var collection = Order();
            var setting = Setting(Models.Setting.ModuleRelationTypeEnum.AllForMiddle);
            // A local function, so both passes run the same five generators in the same order over
            // the same collection, with migrations last.
            void BuildModule(bool fullBuild)
            {
                Model.Build(collection, setting, fullBuild, Src);
                Resource.Build(collection, fullBuild, Src);
                Request.Build(collection, setting, fullBuild, Src);
                Factory.Build(collection, setting, fullBuild, Src);
                Migration.Build(collection, setting, fullBuild, Src);
            }
            BuildModule(true);
            // Marking the module, fields and relations BuildOver makes them count as already
            // built. The second pass with fullBuild false should then add only the field and
            // relation appended below.
            collection.moduleObject.build = Module.BuildEnum.BuildOver;
            collection.fieldObjects.ForEach(f => f.build = Field.BuildEnum.BuildOver);
            collection.relationObjects.ForEach(r => r.build = Relation.BuildEnum.BuildOver);
            collection.fieldObjects.Add(NewField("note", "备注", Field.TypeEnum.String));
            collection.relationObjects.Add(NewRelation(collection.moduleObject, "Shop", Relation.TypeEnum.BelongsTo));
            BuildModule(false);

            var model = Read(@"\app\Models\Order.php");
            AssertBefore(model, "'paid_at', 'note', ", "];//<------ fillable↑");
            // Under AllForMiddle the new BelongsTo Shop also goes through a pivot,
            // Pivots\OrderShop, with the keys order_id and shop_id.
            AssertBefore(model, "return $this->hasOneThrough(Shop::class, Pivots\\OrderShop::class,\r\n            'order_id', 'id', 'id', 'shop_id');\r\n    }\r\n",
                "\r\n    //<------ Relations↑");
            AssertBefore(model, "with(['user', 'tags', 'shop'", "])->coderOrder(");
            AssertBefore(model, "$query->where('note', 'like', '%' . $value . '%');\r\n        })", ";//<------ search↑");
            // After Split, Skip(1) leaves one piece per occurrence, so Single asserts the text
            // occurs exactly once. One occurrence gives two pieces, and one remains after Skip.
            // This shows the incremental pass duplicated neither the constants nor the user
            // relation.
            Assert.Single(model.Split("const STATUS_CODE_NORMAL").Skip(1));
            Assert.Single(model.Split("public function user()").Skip(1));

            var resource = Read(@"\app\Http\Resources\OrderResource.php");
            AssertBefore(resource, "'shop' => new ShopResource($this->whenLoaded('shop')),", "\r\n            //<------ relations↑");
            AssertBefore(resource, "'note' => $this->note,", "\r\n            //<------ fields↑");
            Assert.Single(resource.Split("'user' =>").Skip(1));

            var request = Read(@"\app\Http\Requests\Api\OrderRequest.php");
            AssertBefore(request, "'shop_id' => ['required', 'integer', 'exists:shops,id'],", "\r\n                    //<------ relations↑");
            AssertBefore(request, "'note' => 'sometimes|nullable|string',", "\r\n                    //<------ fields↑");
            AssertBefore(request, "'note' => '备注',", "\r\n            //<------ attributes↑");
            Assert.Single(request.Split("'title' => 'sometimes").Skip(1));

            var factory = Read(@"\database\factories\OrderFactory.php");
            AssertBefore(factory, "'note' => $this->faker->text(16),", "\r\n//<------ databaseSeeder↑");
            Assert.Single(factory.Split("'title' =>").Skip(1));

            // The new field gets its own add_note migration. Its up method adds only note, its
            // down method drops it, and the already built title must not appear.
            var migration = ReadMigration("_add_note_to_orders_table.php");
            Assert.Contains("class AddNoteToOrdersTable extends Migration", migration);
            // The indented empty line right after the opening Schema::table line is part of the
            // expected text.
            Assert.Contains("Schema::table('orders', function (Blueprint $table) {\r\n            \r\n            $table->string('note')", migration);
            Assert.Contains("$table->dropColumn(['note', ]);", migration);
            Assert.DoesNotContain("'title'", migration);
            // The new Shop relation still gets its own pivot table migration.
            Assert.True(HasMigration("_create_order_shop_table.php"));

            // With everything marked built again, an incremental migration pass has nothing new to
            // write. The number of files in the root must stay the same.
            collection.fieldObjects.ForEach(f => f.build = Field.BuildEnum.BuildOver);
            collection.relationObjects.ForEach(r => r.build = Relation.BuildEnum.BuildOver);
            var files = Directory.GetFiles(_root).Length;
            Migration.Build(collection, setting, false, Src);
            Assert.Equal(files, Directory.GetFiles(_root).Length);
        }

        /// <summary>
        /// The first build has no relations. The relations are then restored, with only the module
        /// and fields marked built. The incremental pass must add user and tags to the eager-load
        /// list and write an add_user migration for user_id.
        /// </summary>
        [Fact]
        public void IncrementalBuildGivesAModelBuiltWithoutRelationsItsFirstRealRelations()
        {
            var collection = Order();
            var relations = collection.relationObjects;
            collection.relationObjects = new List<RelationObject>();
            var setting = Setting(Models.Setting.ModuleRelationTypeEnum.RealRelation);
            Model.Build(collection, setting, true, Src);
            collection.moduleObject.build = Module.BuildEnum.BuildOver;
            collection.fieldObjects.ForEach(f => f.build = Field.BuildEnum.BuildOver);
            // These relation objects were never marked BuildOver, so the incremental build treats
            // them as new.
            collection.relationObjects = relations;
            Model.Build(collection, setting, false, Src);
            Migration.Build(collection, setting, false, Src);

            AssertBefore(Read(@"\app\Models\Order.php"), "with(['user', 'tags'", "])->coderOrder(");
            var migration = ReadMigration("_add_user_to_orders_table.php");
            Assert.Contains("$table->bigInteger('user_id')", migration);
            Assert.Contains("$table->dropColumn(['user_id', ]);", migration);
        }

        [Fact]
        public void CommandRunnerRunsGitAndCommitsTheMessageIntact()
        {
            // Needs a git executable on the path; the runner works in the test folder.
            var git = new CommandRunner("git", _root);
            Assert.StartsWith("git version", git.Run("version"));
            git.Run("init");
            // A local identity lets the commit succeed where no global git identity is configured.
            git.Run("config user.name Coder");
            git.Run("config user.email coder@localhost");
            File.WriteAllText(Path.Combine(_root, "a.txt"), "a");

            // The quotes, backslashes and trailing backslash show whether the runner passes the
            // message through without any quoting changing it.
            const string message = "build \"Order\" over C:\\shop\\ and \\\"quoted\\\" \\";
            git.GitCommit(message);

            // git log ends the body with a newline, which is trimmed before comparing. An empty
            // porcelain status shows that the new file went into the commit.
            Assert.Equal(message, git.Run("log -1 --format=%B").TrimEnd('\n'));
            Assert.Equal("", git.Run("status --porcelain"));
        }
    }
}
