/*
 * Holds one candle-lighting entry: its date, day name and time, the location by zip code, city and
 * state, two titles, and a site-disable flag with its message.
 */
using System;

namespace QUARENEX.Mobiles.Models
{
    public class CandleLightingModel
    {
        public DateTime Date { get; set; }
        public string DayofWeek { get; set; }
        public DateTime Time { get; set; }
        public int ZipCode { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Title { get; set; }
        public string IvriTitle { get; set; }
        public bool IsSiteDisable { get; set; }
        public string TimeToOpenMessage { get; set; }
    }
}
