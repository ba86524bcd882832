using SimpleJSON;
using Xunit;

namespace Tests
{
    public class SimpleJsonTests
    {
        [Fact]
        public void ParseNestedAndRoundTrip()
        {
            JSONNode root = JSON.Parse("{ \"name\": \"a \\\"b\\\"\\n\", \"n\": 12.5, \"list\": [1, \"two\", {\"x\": null}], \"ok\": true }");

            Assert.True(root is JSONClass);
            Assert.Equal(4, root.Count);
            Assert.Equal("a \"b\"\n", (string)root["name"]);
            Assert.Equal("12.5", (string)root["n"]);
            Assert.True(root["list"] is JSONArray);
            Assert.Equal("two", (string)root["list"][1]);
            Assert.Null((string)root["list"][2]["x"]);
            Assert.True(root["missing"] == null);
            Assert.Null((string)root["missing"]);

            string text = root.ToString();
            Assert.Equal("{\"name\":\"a \\\"b\\\"\\n\", \"n\":12.5, \"list\":[ 1, \"two\", {\"x\":null} ], \"ok\":true}", text);
            Assert.Equal(text, JSON.Parse(text).ToString());
        }

        [Fact]
        public void ParseRejectsMalformed()
        {
            Assert.Throws<System.FormatException>(() => JSON.Parse("{\"a\": 1"));
            Assert.Throws<System.FormatException>(() => JSON.Parse("<html></html>"));
        }
    }
}
