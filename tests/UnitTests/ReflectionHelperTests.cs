using System.Collections.Generic;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.Attributes;
using Xunit;

namespace UnitTests
{
    /// <summary>
    /// Adding or removing list items goes through ThreadHelper's dispatcher, whose Dispatcher.Invoke(Action)
    /// Mono's WindowsBase lacks, so these merges keep the same items.
    /// </summary>
    public class ReflectionHelperTests
    {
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
            [DoNotChangeViaReflectionClassMerging]
            public string Kept { get; set; }
            public List<Item> Items { get; set; } = new List<Item>();
        }

        [Fact]
        public void MergesValuesAndTheItemsOfLists()
        {
            var item = new Item { Id = 1, Name = "old" };
            var to = new Settings { Name = "old", Count = 1, Kept = "mine", Items = { item } };
            var from = new Settings { Name = "new", Count = 2, Kept = "theirs", Items = { new Item { Id = 1, Name = "new" } } };

            ReflectionHelper.CompareAndChangeValues(to, from);

            Assert.Equal("new", to.Name);
            Assert.Equal(2, to.Count);
            Assert.Equal("mine", to.Kept);
            Assert.Same(item, Assert.Single(to.Items));
            Assert.Equal("new", item.Name);
        }

        [Fact]
        public void NullValuesAreNeitherCopiedNorOverwritten()
        {
            var to = new Settings { Name = "old" };
            ReflectionHelper.CompareAndChangeValues(to, new Settings { Name = null });
            Assert.Equal("old", to.Name);

            var empty = new Settings();
            ReflectionHelper.CompareAndChangeValues(empty, new Settings { Name = "new" });
            Assert.Null(empty.Name);
        }
    }
}
