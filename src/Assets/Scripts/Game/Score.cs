/*
 * Rank entry holding uid, player name and points as properties; JsonUtility serializes only
 * fields, so it cannot fill this type.
 */
namespace Assets.Scripts.Game
{
    public class Score
    {

        public Score(string uid, string playerName, int points)
        {
            this.Uid = uid;
            this.PlayerName = playerName;
            this.Points = points;
        }

        public string Uid { get; set; }

        public string PlayerName { get; set; }

        public int Points { get; set; }

    }
}
