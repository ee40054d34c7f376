using System;
using Thread = System.Threading.Thread;
using Xunit;
using ZenriRel.Base;

namespace ZenriRel.Tests
{
    public class TimerTests
    {
        [Fact]
        public void StepMeasuresMicrosecondsAndCapsLongFrames()
        {
            var timer = new Timer(1000000);
            timer.init();
            Thread.Sleep(50);
            timer.step();
            Assert.InRange(timer.getElapsedTime(), 40000, 1000000);
            Assert.Equal(timer.getElapsedTime(), timer.getTotalTime());

            var capped = new Timer(10000);
            capped.init();
            Thread.Sleep(50);
            capped.step();
            Assert.Equal(10000, capped.getElapsedTime());
            Assert.Equal(10000, capped.getTotalTime());
        }
    }
}
