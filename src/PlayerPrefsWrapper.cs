/*
 * Static accessors over Unity PlayerPrefs for volumes, first-launch and rating flags, a play
 * counter, a coin balance and the best score. Most getters write a default when their key is
 * missing, so reading also creates the key. Changes reach disk when Flush calls PlayerPrefs.Save
 * or the application quits.
 */
using UnityEngine;
using LeaderboardUtility;

public class PlayerPrefsWrapper
{
    /// <summary>
    /// Shared default for both SFX and music volume when nothing has been saved.
    /// </summary>
    const float defaultVolume = 0.6f;

    const string SFX_VOL = "SFX_VOLUME";
    public static void SetSFXVolume(float val)
    {
        PlayerPrefs.SetFloat(SFX_VOL, val);
    }

    public static float GetSFXVolume()
    {
        if (!PlayerPrefs.HasKey(SFX_VOL))
        {
            PlayerPrefs.SetFloat(SFX_VOL, defaultVolume);
        }

        return PlayerPrefs.GetFloat(SFX_VOL);
    }

    const string MUSIC_VOL = "MUSIC_VOLUME";

    public static void SetMusicVolume(float val)
    {
        PlayerPrefs.SetFloat(MUSIC_VOL, val);
    }

    public static float GetMusicVolume()
    {
        if (!PlayerPrefs.HasKey(MUSIC_VOL))
        {
            PlayerPrefs.SetFloat(MUSIC_VOL, defaultVolume);
        }

        return PlayerPrefs.GetFloat(MUSIC_VOL);
    }

    const string FIRSTTIMEFLAG = "FIRSTTIME";

    /// <summary>
    /// Returns true only on the first call for a given prefs store, since that call sets the flag
    /// and every later call finds it.
    /// </summary>
    public static bool isFirstTime()
    {
        if (PlayerPrefs.HasKey(FIRSTTIMEFLAG))
        {
            return false;
        }

        PlayerPrefs.SetInt(FIRSTTIMEFLAG, 1);

        return true;
    }

    const string TIME = "TIME_SINCE_BIRTH";

    public static void SetTime(float time)
    {
        PlayerPrefs.SetFloat(TIME, time);
    }

    public static float GetTime()
    {
        if (PlayerPrefs.HasKey(TIME))
        {
            return PlayerPrefs.GetFloat(TIME);

        }
        else
        {
            PlayerPrefs.SetFloat(TIME, 0);
            // After writing 0 the key exists, so this call returns from the first branch and the
            // recursion goes only one level deep.
            return GetTime();
        }
    }

    const string GAME_COUNTER = "GAME_COUNTER";

    public static void IncrementGameCounter()
    {
        // Reading through GetGameCounter creates the key at 0 if needed, so the first increment
        // stores 1.
        int gameCounter = GetGameCounter();
        gameCounter += 1;

        PlayerPrefs.SetInt(GAME_COUNTER, gameCounter);
    }

    public static int GetGameCounter()
    {
        if (!PlayerPrefs.HasKey(GAME_COUNTER))
        {
            PlayerPrefs.SetInt(GAME_COUNTER, 0);
        }

        return PlayerPrefs.GetInt(GAME_COUNTER);
    }

    public static void ResetGameCounter()
    {
        PlayerPrefs.SetInt(GAME_COUNTER, 0);
    }

    const string PROMPTED = "PROMPTED";

    public static bool PromptedForRating()
    {
        // A missing flag is stored as 0, so the answer is false until SetPrompted writes 1.
        if (!PlayerPrefs.HasKey(PROMPTED))
        {
            PlayerPrefs.SetInt(PROMPTED, 0);
        }

        return PlayerPrefs.GetInt(PROMPTED) == 1;
    }

    public static void SetPrompted()
    {
        PlayerPrefs.SetInt(PROMPTED, 1);
    }

    const string RATED = "RATED";

    public static bool hasRated()
    {
        if (!PlayerPrefs.HasKey(RATED))
        {
            PlayerPrefs.SetInt(RATED, 0);
        }

        return PlayerPrefs.GetInt(RATED) == 1;
    }

    public static void SetRated()
    {
        PlayerPrefs.SetInt(RATED, 1);
    }

    const string TOTAL_COINS = "TOTAL_COINS";

    public static void AwardCurrency(int coin)
    {
        int totalCoin = GetTotalCoins();
        totalCoin += coin;
        PlayerPrefs.SetInt(TOTAL_COINS, totalCoin);
    }

    public static bool SpendCurrency(int toSpend)
    {
        if (!PlayerPrefs.HasKey(TOTAL_COINS))
        {
            // Unlike GetTotalCoins, a missing balance is not created here; spending simply fails.
            return false;
        }

        int currency = PlayerPrefs.GetInt(TOTAL_COINS);
        currency -= toSpend;

        // Overspending leaves the balance unchanged: with 10 stored, spending 15 gives -5 and
        // returns false without writing.
        if (currency < 0)
        {
            return false;
        }

        PlayerPrefs.SetInt(TOTAL_COINS, currency);

        return true;
    }

    public static int GetTotalCoins()
    {
        if (!PlayerPrefs.HasKey(TOTAL_COINS))
        {
            PlayerPrefs.SetInt(TOTAL_COINS, 0);
        }

        return PlayerPrefs.GetInt(TOTAL_COINS);
    }

    const string HIGHEST_SCORE = "HIGHEST_SCORE";

    /// <summary>
    /// Stores the score when it beats the stored one, and returns whether it did.
    /// </summary>
    public static bool SetHighestScore(int score)
    {
        // A tie does not replace the stored score: with 500 stored, 500 returns false while 501 is
        // stored and returns true.
        if (score <= GetHighestScore()) return false;
        PlayerPrefs.SetInt(HIGHEST_SCORE, score);
        return true;
    }

    public static int GetHighestScore()
    {
        if (!PlayerPrefs.HasKey(HIGHEST_SCORE))
        {
            PlayerPrefs.SetInt(HIGHEST_SCORE, 0);
        }

        return PlayerPrefs.GetInt(HIGHEST_SCORE);
    }

    public static void Flush()
    {
        PlayerPrefs.Save();
    }
}
