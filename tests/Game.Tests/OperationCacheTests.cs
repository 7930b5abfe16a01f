using System;
using Xunit;

public class OperationCacheTests
{
    private class Failing : BaseOperationCache
    {
        protected override void DoOperation() { throw new InvalidOperationException(); }
    }

    private class Counting : BaseOperationCache
    {
        public int runs;
        protected override void DoOperation() { runs++; }
    }

    [Fact]
    public void CompletionRunsAfterTheOperationAndIsSkippedWhenItThrows()
    {
        var ok = new Counting();
        int completed = 0;
        ok.onOperationComplete = () => { Assert.Equal(1, ok.runs); completed++; };
        ok.Run();
        Assert.Equal(1, completed);

        var bad = new Failing();
        bad.onOperationComplete = () => completed++;
        Assert.Throws<InvalidOperationException>(() => bad.Run());
        Assert.Equal(1, completed);
    }
}
