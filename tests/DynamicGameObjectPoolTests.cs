/*
 * Exercises Utils.DynamicGameObjectPool. Built with a count of 2, the pool creates two copies
 * under the parent and hands out active copies. When all are taken it adds more, so 2 grow to 5
 * children. Once a copy is deactivated, the pool hands that same copy out again.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class DynamicGameObjectPoolTests
    {
        [Fact]
        public void ReusesReturnedCopiesAndGrowsWhenAllAreTaken()
        {
            var parent = new GameObject("parent").transform;
            var prefab = new GameObject("splash");
            var pool = new Utils.DynamicGameObjectPool(prefab, 2, 3, parent);
            Assert.Equal(2, parent.childCount);

            GameObject a = pool.AcquireObject();
            GameObject b = pool.AcquireObject();
            Assert.True(a.activeSelf && b.activeSelf);
            Assert.NotSame(a, b);
            Assert.Same(parent, a.transform.parent);

            GameObject c = pool.AcquireObject();
            Assert.Equal(5, parent.childCount);

            b.SetActive(false);
            Assert.Same(b, pool.AcquireObject());
            Assert.NotSame(prefab, c);
        }
    }
}
