using System;
using UnityEngine;

namespace Menu
{
    /// <summary>
    /// The hint price of opening the next pack now: a price for every started hour left.
    /// </summary>
    [Serializable]
    public class TimePriceSettings
    {
        [SerializeField] private int pricePerHour = 1;

        public int GetPrice(ulong milliseconds)
        {
            return (int)Math.Ceiling(milliseconds / 3600000d) * pricePerHour;
        }
    }
}
