/*
 * One scoreboard entry; a new entry is stamped with the current Unix time and marked as the
 * player's own.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

[Serializable]
public struct HighScore
{
    public int score;

    public int time;

    public string name;

    public bool self;

    public HighScore(string name, int score)
    {
        this.score = score;
        time = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        this.name = name;
        self = true;
    }

    /// <summary>
    /// Higher score first; on equal scores the later time comes first, so two scores of 100 at
    /// times 10 and 20 put 20 first.
    /// </summary>
    public static int Compare(HighScore a, HighScore b)
    {
        if (a.score > b.score)
        {
            return -1;
        }

        if (a.score == b.score)
        {
            if (a.time > b.time)
            {
                return -1;
            }

            if (a.time == b.time)
            {
                return 0;
            }

            return 1;
        }

        return 1;
    }
}
