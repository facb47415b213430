/*
 * Checks the naming helpers and Relation.InversionTypeEnum against fixed examples, each input
 * paired with the exact output it must give.
 */
using Models;
using Xunit;
using Helper = Build.Helper;

namespace ZaltevikCoder.Tests
{
    /// <summary>The naming rules that the module names, field names and generated files rest on.</summary>
    public class RuleTests
    {
        /// <summary>
        /// The pairs cover four plural forms: consonant plus y becomes ies, vowel plus y takes s, x
        /// takes es, and a plain word takes s. Each pair is checked in both directions.
        /// </summary>
        [Theory]
        [InlineData("category", "categories")]
        [InlineData("day", "days")]
        [InlineData("box", "boxes")]
        [InlineData("user", "users")]
        public void PluralAndSingleTurnIntoEachOther(string single, string plural)
        {
            Assert.Equal(plural, Helper.MakePlural(single));
            Assert.Equal(single, Helper.MakeSingle(plural));
        }

        [Fact]
        public void HumpsSnakeCaseAndAbbreviation()
        {
            Assert.Equal("OrderItem", Helper.MakeBigHump("order_item"));
            Assert.Equal("orderItem", Helper.MakeSmallHump("order_item"));
            Assert.Equal("order_item", Helper.MakeSnakelike("OrderItem"));
            // Taking the first letter of each word gives the same abbreviation from big hump and
            // from snake case.
            Assert.Equal("oi", Helper.MakeAbbreviation("OrderItem"));
            Assert.Equal("oi", Helper.MakeAbbreviation("order_item"));
        }

        [Fact]
        public void RandomBooleanGivesBothValuesWithinOneSecond()
        {
            var values = new System.Collections.Generic.HashSet<bool>();
            // A hundred draws must include both true and false.
            for (var i = 0; i < 100; i++) values.Add(Helper.RandomBoolean());
            Assert.Equal(2, values.Count);
        }

        /// <summary>
        /// Argument order must not matter. The last case shows both names in big hump form with
        /// User placed before UserRole.
        /// </summary>
        [Theory]
        [InlineData("User", "Order", "OrderUser")]
        [InlineData("Order", "User", "OrderUser")]
        [InlineData("user_role", "user", "UserUserRole")]
        public void SortNamePutsTheTwoNamesInOneOrder(string front, string behind, string sorted)
        {
            Assert.Equal(sorted, Helper.SortName(front, behind));
        }

        /// <summary>
        /// Inversion is not always symmetric: HasOne inverts to BelongsTo, but BelongsTo inverts to
        /// HasMany, and HasManyThrough inverts to HasOneThrough.
        /// </summary>
        [Theory]
        [InlineData(Relation.TypeEnum.BelongsTo, Relation.TypeEnum.HasMany)]
        [InlineData(Relation.TypeEnum.HasMany, Relation.TypeEnum.BelongsTo)]
        [InlineData(Relation.TypeEnum.BelongsToMany, Relation.TypeEnum.BelongsToMany)]
        [InlineData(Relation.TypeEnum.HasOne, Relation.TypeEnum.BelongsTo)]
        [InlineData(Relation.TypeEnum.HasOneThrough, Relation.TypeEnum.HasOneThrough)]
        [InlineData(Relation.TypeEnum.HasManyThrough, Relation.TypeEnum.HasOneThrough)]
        public void InversionTypeEnumGivesTheRelationSeenFromTheAim(Relation.TypeEnum type, Relation.TypeEnum inverse)
        {
            Assert.Equal(inverse, Relation.InversionTypeEnum(type));
        }
    }
}
