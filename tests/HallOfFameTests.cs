/*
 * Checks that a HallOfFame entry read back with Decode from its own Encode output matches field
 * for field. It also checks that Decode turns down a malformed line.
 */
using Xunit;

namespace GameStateManagement.Tests
{
    /// <summary>
    /// The hall-of-fame line that ScreenManager writes and the main menu reads back.
    /// </summary>
    public class HallOfFameTests
    {
        [Fact]
        public void EncodeThenDecode_GivesTheSameEntry()
        {
            HallOfFame saved = new HallOfFame();
            saved.ProfileName = "Agent Smith 7";
            saved.NumberOfStars = 3;
            saved.NumberOfMedals = 12;
            saved.NumberOfMissions = 25;

            string line = saved.Encode();
            HallOfFame read = new HallOfFame();

            Assert.False(string.IsNullOrEmpty(line));
            // The encoded entry must fit on one line of text.
            Assert.DoesNotContain("\n", line);
            Assert.True(read.Decode(line));
            Assert.Equal("Agent Smith 7", read.ProfileName);
            Assert.Equal(3, read.NumberOfStars);
            Assert.Equal(12, read.NumberOfMedals);
            Assert.Equal(25, read.NumberOfMissions);
        }

        [Fact]
        public void Decode_RefusesALineItCannotRead()
        {
            HallOfFame hof = new HallOfFame();

            // Three fields instead of four, and a word where a count belongs, each make Decode
            // return false.
            Assert.False(hof.Decode("Agent Smith 7|3|12"));
            Assert.False(hof.Decode("Agent Smith 7|three|12|25"));
            // Refused lines leave ProfileName unset.
            Assert.Null(hof.ProfileName);
        }
    }
}
