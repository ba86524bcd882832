using System;
using System.Collections.Generic;
using Xunit;

namespace Tests
{
    public class ObjectCopyTests
    {
        class Node
        {
            public string name;
            public List<Node> links = new List<Node>();
            public DateTime when;
        }

        [Fact]
        public void CopiesDeepAndKeepsSharedReferences()
        {
            DateTime t = new DateTime(2017, 1, 2, 3, 4, 5);
            Assert.Equal(t, t.Copy());

            var a = new Node { name = "a", when = t };
            var b = new Node { name = "b" };
            a.links.Add(b);
            a.links.Add(b);
            b.links.Add(a);

            Node copy = a.Copy();
            Assert.NotSame(a, copy);
            Assert.NotSame(a.links, copy.links);
            Assert.NotSame(b, copy.links[0]);
            Assert.Same(copy.links[0], copy.links[1]);
            Assert.Same(copy, copy.links[0].links[0]);
            Assert.Equal("b", copy.links[0].name);
            Assert.Equal(t, copy.when);
        }
    }
}
