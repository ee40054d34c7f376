/*
 * Checks that Timer.step measures microseconds against a Stopwatch and clamps a frame to the
 * constructor's limit.
 */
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
            var watch = System.Diagnostics.Stopwatch.StartNew();
            timer.init();
            Thread.Sleep(50);
            timer.step();
            watch.Stop();
            // the clock's microseconds, whatever the counter's frequency (3.579545 MHz here)
            double watched = watch.Elapsed.TotalMilliseconds * 1000;
            // At least 40 ms of the 50 ms sleep, and at most the Stopwatch span around init and
            // step plus 100 microseconds.
            Assert.InRange(timer.getElapsedTime(), 40000, watched + 100);
            Assert.Equal(timer.getElapsedTime(), timer.getTotalTime());

            var capped = new Timer(10000);
            capped.init();
            Thread.Sleep(50);
            capped.step();
            // The 50 ms sleep is cut to the 10000 limit, in elapsed and total time alike.
            Assert.Equal(10000, capped.getElapsedTime());
            Assert.Equal(10000, capped.getTotalTime());
        }
    }
}
