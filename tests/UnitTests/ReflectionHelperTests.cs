using System.Collections.Generic;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.Attributes;
using Xunit;

namespace UnitTests
{
    public class ReflectionHelperTests
    {
        /// <summary>
        /// Equality goes by Id alone, which is how the merge pairs list items from the two objects.
        /// </summary>
        public class Item
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public override bool Equals(object obj) => obj is Item other && other.Id == Id;
            public override int GetHashCode() => Id;
        }

        public class Settings
        {
            public string Name { get; set; }
            public int Count { get; set; }
            /// <summary>
            /// The attribute keeps Kept out of the merge, so the target's value survives.
            /// </summary>
            [DoNotChangeViaReflectionClassMerging]
            public string Kept { get; set; }
            public List<Item> Items { get; set; } = new List<Item>();
            public Dictionary<string, int> Limits { get; set; } = new Dictionary<string, int>();
        }

        [Fact]
        public void MergesValuesAndTheItemsOfLists()
        {
            var item = new Item { Id = 1, Name = "old" };
            var to = new Settings { Name = "old", Count = 1, Kept = "mine", Items = { item, new Item { Id = 3 } } };
            var added = new Item { Id = 2 };
            // The source updates Id 1, adds Id 2 and lacks the target's Id 3.
            var from = new Settings { Name = "new", Count = 2, Kept = "theirs", Items = { new Item { Id = 1, Name = "new" }, added }, Limits = { ["size"] = 5 } };

            ReflectionHelper.CompareAndChangeValues(to, from);

            Assert.Equal("new", to.Name);
            Assert.Equal(2, to.Count);
            Assert.Equal("mine", to.Kept);
            // The result is {item, added}: Id 3 is dropped, Id 1 keeps its instance but takes the
            // new Name, and Id 2 is appended.
            Assert.Equal(new[] { item, added }, to.Items);
            Assert.Same(item, to.Items[0]);
            Assert.Equal("new", item.Name);
            Assert.Equal(5, to.Limits["size"]);
        }

        [Fact]
        public void NullValuesAreNeitherCopiedNorOverwritten()
        {
            var to = new Settings { Name = "old" };
            // A null in the source does not overwrite the target.
            ReflectionHelper.CompareAndChangeValues(to, new Settings { Name = null });
            Assert.Equal("old", to.Name);

            var empty = new Settings();
            // A null in the target is not filled from the source either.
            ReflectionHelper.CompareAndChangeValues(empty, new Settings { Name = "new" });
            Assert.Null(empty.Name);
        }
    }
}
