using System;
using TMPro;
using UnityEngine;

namespace Utilities
{
    /// <summary>
    /// A countdown that survives restarts: its end moment is kept in PlayerPrefs under its id, on
    /// the wall clock. Elapsed is raised once when it reaches zero.
    /// </summary>
    public class Timer : MonoBehaviour
    {
        [SerializeField] private int id;
        [SerializeField] private TextMeshPro text;

        public event Action Elapsed;

        private static string Key(int timerId)
        {
            return "TimerEnd" + timerId;
        }

        private static long NowMilliseconds
        {
            get { return DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond; }
        }

        public static void StartTimer(ulong milliseconds, int timerId)
        {
            PlayerPrefs.SetString(Key(timerId), (NowMilliseconds + (long)milliseconds).ToString());
            PlayerPrefs.Save();
        }

        public void StartTimer(ulong milliseconds)
        {
            StartTimer(milliseconds, id);
        }

        public bool IsActivated
        {
            get { return PlayerPrefs.HasKey(Key(id)); }
        }

        /// <summary>
        /// Remaining milliseconds; setting it restarts the countdown from that value.
        /// </summary>
        public ulong CurrentTime
        {
            get
            {
                if (!IsActivated)
                {
                    return 0;
                }
                long remaining = long.Parse(PlayerPrefs.GetString(Key(id))) - NowMilliseconds;
                return remaining > 0 ? (ulong)remaining : 0;
            }
            set { StartTimer(value); }
        }

        private void Update()
        {
            if (!IsActivated)
            {
                return;
            }
            ulong remaining = CurrentTime;
            text.text = new TimeContainer(remaining).ToString();
            if (remaining > 0)
            {
                return;
            }
            PlayerPrefs.DeleteKey(Key(id));
            PlayerPrefs.Save();
            if (Elapsed != null)
            {
                Elapsed();
            }
        }
    }
}
