using System.Reflection;
using Renbevia.ModuleBase.Controls;
using Xunit;

namespace Renbevia.Tests.Controls
{
    public class DataGridHelperTests
    {
        private static object GetValueByPropertyName(object source, string propertyName)
        {
            // The helper is internal; reflection reaches it without reading the library's assembly
            // attributes, which name WPF assemblies that Mono does not have.
            var method = typeof(DataGridCommonFilter).Assembly.GetType("Renbevia.ModuleBase.Controls.DataGridHelper")
                .GetMethod("GetValueByPropertyName", BindingFlags.Static | BindingFlags.NonPublic);
            return method.Invoke(null, new[] { source, propertyName });
        }

        public class Row
        {
            public string Name { get; set; }

            public Row Parent { get; set; }

            public Row[] Children { get; set; }
        }

        [Fact]
        public void ValueIsReadAlongADottedPathWithIndexes()
        {
            var row = new Row { Parent = new Row { Name = "p" }, Children = new[] { new Row { Name = "a" }, new Row { Name = "b" } } };

            Assert.Equal("p", GetValueByPropertyName(row, "Parent.Name"));
            Assert.Equal("b", GetValueByPropertyName(row, "Children[1].Name"));
        }

        [Fact]
        public void MissingPropertyOrNullStepGivesNull()
        {
            var row = new Row { Name = "r" };

            Assert.Null(GetValueByPropertyName(row, "Parent.Name"));
            Assert.Null(GetValueByPropertyName(row, "Unknown.Name"));
        }
    }
}
