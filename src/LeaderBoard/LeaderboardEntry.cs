/*
 * Holds one leaderboard row as four strings, which the properties store and return unchanged
 * without parsing.
 */
namespace LeaderBoard
{
    public class LeaderboardEntry
    {
        string playerId;
        string score;
        string moves;
        string timestampUTC;

        public string PlayerId { get { return playerId; } set { playerId = value; } }
        public string Score { get { return score; } set { score = value; } }
        public string Moves { get { return moves; } set { moves = value; } }
        /// <summary>
        /// Draw shows only the first ten characters of this value, so a shorter string makes
        /// Substring throw.
        /// </summary>
        public string TimestampUTC { get { return timestampUTC; } set { timestampUTC = value; } }
    }
}
