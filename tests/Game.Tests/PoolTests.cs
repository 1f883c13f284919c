using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PoolTests
    {
        private class EnableCounter : MonoBehaviour
        {
            public int Enables { get; private set; }

            void OnEnable()
            {
                Enables++;
            }
        }

        [Fact]
        public void SpawnReusesARecycledCopyAndMakesANewOneWhenNoneIsFree()
        {
            EngineDriver.Reset();
            // A prefab as the scenes hold them: an inactive object.
            GameObject prefab = new GameObject("Bullet");
            prefab.SetActive(false);
            prefab.AddComponent<EnableCounter>();

            // The prefab is inactive, yet the copy is active and has been enabled once.
            GameObject first = prefab.Spawn(new Vector3(1f, 0f, 0f));
            // The first copy is still out, so a second one has to be made.
            GameObject second = prefab.Spawn(new Vector3(2f, 0f, 0f), Quaternion.identity);
            Assert.NotSame(first, second);
            Assert.True(first.activeSelf);
            Assert.Equal(1, first.GetComponent<EnableCounter>().Enables);

            first.Recycle();
            Assert.False(first.activeSelf);

            // The recycled copy is reused; it is enabled again and moved to the new position.
            GameObject third = prefab.Spawn(new Vector3(5f, 0f, 3f));
            Assert.Same(first, third);
            Assert.True(third.activeSelf);
            Assert.Equal(2, third.GetComponent<EnableCounter>().Enables);
            Assert.Equal(new Vector3(5f, 0f, 3f), third.transform.position);
        }
    }
}
