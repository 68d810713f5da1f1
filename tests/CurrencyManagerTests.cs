/*
 * Checks the coin counter: coins add up, spending stops at zero, the shown balance is capped at
 * 99999 while the saved count keeps more, and an addition past int.MaxValue stops there instead of
 * wrapping.
 */
using UnityEngine;
using Xunit;

public class CurrencyManagerTests
{
    [Fact]
    public void CoinsAreAddedAndSpentDownToZero()
    {
        Play.Boot();
        Engine.Frame(Program.FrameTime);
        var cm = CurrencyManager.Instance;
        cm.AddCoin();
        cm.AddCoin(29);
        cm.SpendCoin(10);
        Assert.Equal((20, 30), (cm.Coins, cm.CoinsCollectedInLevel));
        // 1 + 29 - 10 leaves 20, so spending 50 clears the balance to 0 instead of going negative.
        cm.SpendCoin(50);
        Assert.Equal(0, cm.Coins);
        cm.AddCoin(100000);
        Assert.Equal((99999, 100000), (cm.Coins, cm.GetCoinsForSaveData()));
    }

    [Fact]
    public void AddingPastTheLargestBalanceStopsThere()
    {
        Play.Boot();
        Engine.Frame(Program.FrameTime);
        var cm = CurrencyManager.Instance;
        cm.AddCoin(10);
        cm.AddCoin(int.MaxValue);
        Assert.Equal(int.MaxValue, cm.GetCoinsForSaveData());
    }
}
