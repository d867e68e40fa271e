namespace GameStateManagement
{
    /// <summary>
    /// One gamer's row in the hall of fame, stored as one line of HallOfFame.sav:
    /// name|stars|medals|missions. Gamertags hold only letters, digits and spaces, so '|' never
    /// appears inside a name.
    /// </summary>
    public class HallOfFame
    {
        const char Separator = '|';

        public string ProfileName;
        public int NumberOfStars;
        public int NumberOfMedals;
        public int NumberOfMissions;

        /// <summary>
        /// This entry as one line, never empty.
        /// </summary>
        public string Encode()
        {
            return ProfileName + Separator + NumberOfStars + Separator + NumberOfMedals +
                Separator + NumberOfMissions;
        }

        /// <summary>
        /// Fills the fields from a line Encode wrote. A line without exactly four parts, or with
        /// a count that is not a whole number, is refused and leaves the fields as they were.
        /// </summary>
        public bool Decode(string line)
        {
            string[] parts = line.Split(Separator);
            int stars, medals, missions;

            if (parts.Length != 4 ||
                !int.TryParse(parts[1], out stars) ||
                !int.TryParse(parts[2], out medals) ||
                !int.TryParse(parts[3], out missions))
            {
                return false;
            }

            ProfileName = parts[0];
            NumberOfStars = stars;
            NumberOfMedals = medals;
            NumberOfMissions = missions;
            return true;
        }
    }
}
