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
            public Node[,] grid;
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
            a.grid = new Node[2, 3];
            a.grid[0, 0] = b;
            a.grid[1, 2] = new Node { name = "c" };

            Node copy = a.Copy();
            Assert.NotSame(a, copy);
            Assert.NotSame(a.links, copy.links);
            Assert.NotSame(b, copy.links[0]);
            Assert.Same(copy.links[0], copy.links[1]);
            Assert.Same(copy, copy.links[0].links[0]);
            Assert.Equal("b", copy.links[0].name);
            Assert.Equal(t, copy.when);
            // Every cell of a many-dimensional array is walked (ArrayTraverse) and copied.
            Assert.Same(copy.links[0], copy.grid[0, 0]);
            Assert.NotSame(a.grid[1, 2], copy.grid[1, 2]);
            Assert.Equal("c", copy.grid[1, 2].name);
        }
    }
}
