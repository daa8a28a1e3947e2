/*
 * Works out when the next free spin is due, from the time of the last spin and the spin count
 * stored in GameAnalytics.
 */
using System;

public class CoinGift {

    public static TimeSpan GetTimeRemaining()
    {
        DateTime nowTime = DateTime.Now;
        TimeSpan timePassed = nowTime - GameAnalytics.GetInstance().lastFreeSpin;
        TimeSpan timeNeeded;

        // The wait grows with the spin count: none, 3 min, 6 min, 30 min, 1 h, 3 h, then 6 h for
        // every count above 5.
        switch (GameAnalytics.GetInstance().freeSpinCount)
        {
            case 0:
                timeNeeded = new TimeSpan(0, 0, 0);
                break;
            case 1:
                timeNeeded = new TimeSpan(0, 3, 0);
                break;
            case 2:
                timeNeeded = new TimeSpan(0, 6, 0);
                break;
            case 3:
                timeNeeded = new TimeSpan(0, 30, 0);
                break;
            case 4:
                timeNeeded = new TimeSpan(1, 0, 0);
                break;
            case 5:
                timeNeeded = new TimeSpan(3, 0, 0);
                break;
            default:
                timeNeeded = new TimeSpan(6, 0, 0);
                break;
        }


        // This is negative once the wait is over. For example, count 1 with 5 minutes passed gives
        // -2 minutes.
        TimeSpan remainingTime = timeNeeded - timePassed;
        return remainingTime;
    }

    /// <summary>
    /// A player who has never spun always qualifies; after that, they qualify only when the
    /// remaining time is zero or less.
    /// </summary>
    public static bool ShouldGetFreeGift()
    {
        if (!GameAnalytics.GetInstance().hasSpun)
        {
            return true;
        }

        TimeSpan remainingTime = GetTimeRemaining();

        if (remainingTime <= TimeSpan.Zero)
        {
            return true;
        }

        return false;
    }
}
