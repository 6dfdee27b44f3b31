using System;
using Client.Modules._Avvisi;
using Xunit;

namespace SolteRel.Tests
{
    /// <summary>
    /// When a snoozed alert comes back, as the alerts page and panel say it.
    /// </summary>
    public class AvvisiTests
    {
        [Fact]
        public void Rimandato_SaysTomorrowPastToday_AndTheHourToday()
        {
            Assert.Equal(NerpLabels._Labels.Labels.AlertsSnoozedTomorrow, TestiAvvisi.Rimandato(DateTime.Today.AddDays(1).AddHours(9)));
            Assert.Equal(string.Format(NerpLabels._Labels.Labels.AlertsSnoozedUntil, "23:30"), TestiAvvisi.Rimandato(DateTime.Today.AddHours(23.5)));
        }
    }
}
