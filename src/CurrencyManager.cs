/*
 * Tracks the coin balance and the coins gathered in the current level; the balance is stored
 * unclamped, capped at 99999 only when read through Coins, and saved raw.
 */
using UnityEngine;


public class CurrencyManager : CustomMonoBehaviour
{
    private static CurrencyManager instance;

    private const int MAX_DISPLAYED_COINS_AMOUNT = 99999;

    private int coins;

    public static CurrencyManager Instance
    {
        get
        {
            return instance;
        }
    }

    public int Coins
    {
        get
        {
            return Mathf.Min(this.coins, MAX_DISPLAYED_COINS_AMOUNT);
        }

        private set
        {
            this.coins = value;
        }
    }

    public int CoinsCollectedInLevel { get; private set; }

    void Awake()
    {
        if (!instance)
        {
            instance = this;
        }
    }

    /// <summary>
    /// Saturates at int.MaxValue: with coins at int.MaxValue - 5, adding 10 stores int.MaxValue,
    /// yet the level counter still grows by the full 10.
    /// </summary>
    public void AddCoin(int amount = 1)
    {
        if (amount <= int.MaxValue - this.coins)
        {
            this.coins += amount;
        }
        else
        {
            this.coins = int.MaxValue;
        }

        this.CoinsCollectedInLevel += amount;
    }

    public void SpendCoin(int amount)
    {
        // Spending more than the balance floors it at zero.
        this.coins -= amount;

        if (this.coins < 0)
        {
            this.coins = 0;
        }
    }

    public void SetCoinFromSaveData(int amount)
    {
        this.coins = amount;
    }

    public int GetCoinsForSaveData()
    {
        return this.coins;
    }

    public void ResetInLevelCollectedCoins()
    {
        this.CoinsCollectedInLevel = 0;
    }
}
