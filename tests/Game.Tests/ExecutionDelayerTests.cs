using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ExecutionDelayerTests
    {
        [Fact]
        public void ExecuteInSecondsCallsBackAfterTheDelayNotBefore()
        {
            EngineDriver.Reset();
            int calls = 0;

            ExecutionDelayer.Instance.ExecuteInSeconds(0.5f, () => calls++);

            // 0.4 s is short of the 0.5 s delay and 0.6 s passes it. The extra second shows the
            // callback never repeats.
            EngineDriver.RunSeconds(0.4f);
            Assert.Equal(0, calls);
            EngineDriver.RunSeconds(0.2f);
            Assert.Equal(1, calls);
            EngineDriver.RunSeconds(1f);
            Assert.Equal(1, calls);
        }
    }
}
