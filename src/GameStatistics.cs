/*
 * Plain container of public integer counters for missiles, hits taken and landed, points, target
 * types and medals, all starting at zero.
 */
namespace GameStateManagement
{
    public class GameStatistics
    {
        public int _missilesUsed; //Ammo for Jet Pilot
        public int _hitsOnTarget;
        public int _hitsTaken;
        public int _pointsEarned;
        public int _totalPoints;
        public int _facilityHits;
        public int _groundDefenceHits;
        public int _droneHits;
        public int _medalsEarnedInChapter;
    }
}
