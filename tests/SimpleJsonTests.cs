/*
 * Checks the SimpleJSON parser and writer by parsing text, reading and editing the node tree it
 * builds, and comparing the compact, indented and binary forms it writes back against exact
 * expected output. A last test sends a request model through the backend's SimpleJson serializer
 * and back.
 */
using System;
using System.IO;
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
            // Compact output puts no space after a colon, ", " between members, and spaces inside
            // array brackets, as in [ 1, "two", {"x":null} ].
            Assert.Equal("{\"name\":\"a \\\"b\\\"\\n\", \"n\":12.5, \"list\":[ 1, \"two\", {\"x\":null} ], \"ok\":true}", text);
            // Parsing the written text and writing it again gives the same text, so the compact
            // form holds steady over a round trip.
            Assert.Equal(text, JSON.Parse(text).ToString());
        }

        [Fact]
        public void ParseRejectsMalformed()
        {
            Assert.Throws<System.FormatException>(() => JSON.Parse("{\"a\": 1"));
            Assert.Throws<System.FormatException>(() => JSON.Parse("<html></html>"));
        }

        [Fact]
        public void EditsThroughMissingEntriesAndRemovalsThenWritesTextAndBinary()
        {
            JSONNode root = JSON.Parse("{\"a\": [1, 2, 3], \"b\": \"x\"}");
            root["c"]["d"] = JSON.Parse("true"); // a missing key: the write makes {"d":true} under "c"
            root["a"][9] = JSON.Parse("4");      // past the end of an array: appended
            // Remove by index returns the node it took out, so [1, 2, 3, 4] gives up "2"; an index
            // past the end returns null and leaves the array as it was.
            Assert.Equal("2", (string)root["a"].Remove(1));
            Assert.Null(root["a"].Remove(7));
            Assert.Equal("x", (string)root.Remove("b"));
            Assert.Null(root.Remove("b"));
            Assert.Null(root[5]);
            Assert.Equal(2, root.Count);

            Assert.Equal("{\"a\":[ 1, 3, 4 ], \"c\":{\"d\":true}}", root.ToString());
            // ToJSON(0) breaks after each opening bracket and separator and indents each level two
            // more spaces; a closing bracket takes the indent of the children it closes.
            Assert.Equal("{ \n  \"a\": [ \n    1, \n    3, \n    4\n    ], \n  \"c\": { \n    \"d\": true\n    }\n  }", root.ToJSON(0));

            var written = new MemoryStream();
            root.Serialize(new BinaryWriter(written));
            var expected = new MemoryStream();
            var w = new BinaryWriter(expected);
            // The expected binary layout is a tag byte and an Int32 count, then for an object each
            // key as a length-prefixed string followed by its child; every leaf is a Value tag
            // with its text, so 1 is written as "1" and true as "true".
            w.Write((byte)JSONBinaryTag.Class); w.Write(2);
            w.Write("a"); w.Write((byte)JSONBinaryTag.Array); w.Write(3);
            foreach (string n in new[] { "1", "3", "4" }) { w.Write((byte)JSONBinaryTag.Value); w.Write(n); }
            w.Write("c"); w.Write((byte)JSONBinaryTag.Class); w.Write(1);
            w.Write("d"); w.Write((byte)JSONBinaryTag.Value); w.Write("true");
            Assert.Equal(expected.ToArray(), written.ToArray());
        }

        [Fact]
        public void BackendJsonGoesThroughTheSerializerBehindPlayFabSimpleJson()
        {
            var request = new PlayFab.ClientModels.ExecuteCloudScriptRequest { FunctionName = "grantTickets", FunctionParameter = 3 };

            string text = PlayFab.SimpleJson.SerializeObject(request);
            var back = PlayFab.SimpleJson.DeserializeObject<PlayFab.ClientModels.ExecuteCloudScriptRequest>(text, null);

            Assert.Equal("grantTickets", back.FunctionName);
            // The int 3 comes back as the long 3, and the null second argument above is a strategy
            // slot: a non-strategy object there fails its cast.
            Assert.Equal(3L, back.FunctionParameter);
            Assert.Throws<InvalidCastException>(() => PlayFab.SimpleJson.DeserializeObject<object>(text, "not a strategy"));
        }
    }
}
