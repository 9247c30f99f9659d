/*
 * Defines the serializable match state: a status entry per player and an ordered array of levels,
 * with an index that marks the current one. MatchStateData supplies the "matchState" state name, a
 * text summary and a shallow Clone. MatchStateModel is a StateModel over it with no members of its
 * own.
 */
using System.Linq;

namespace TabTale
{
    [System.Serializable]
    public class PlayerStatus
    {
        public PlayerStateData player;
        public double score;
        public PlayerType type = PlayerType.Remote;
        public double energy = 1;
    }

    [System.Serializable]
    public class MatchStateData : IStateData
    {
        public LevelConfigData currentLevel
        {
            // Throws if currentLevelIndex is outside the levels array.
            get { return levels[currentLevelIndex]; }
        }

        public PlayerStatus[] playersStatus;
        public LevelConfigData[] levels;
        public int currentLevelIndex;

        public string GetStateName() { return "matchState"; }

        public bool IsSinglePlayer
        {
            get
            {
                // A match is single-player only with exactly one status entry, so an empty array
                // counts as multiplayer.
                return playersStatus.Length == 1;
            }
        }

        public bool IsMultiPlayer
        {
            get
            {
                return !IsSinglePlayer;
            }
        }

        public override string ToString()
        {
            string str = "Match ";
            // The multiplayer text reads playersStatus[1], so it needs at least two entries.
            str += IsSinglePlayer ? "// SinglePlayer => :(" + playersStatus[0].type + ")" : "// MultiPlayer => : (" + playersStatus[0].type + ") ~ (" + playersStatus[1].type + ")";
            str += "// Levels (" + levels.Length + ") => ";
            foreach (string el in levels.Select(data => data.answer))
            {
                str += el + " ; ";
            }
            return str;
        }

        public IStateData Clone()
        {
            // The copy shares the same arrays as the original, so changes to their elements show
            // in both.
            return new MatchStateData
            {
                playersStatus = playersStatus,
                levels = levels,
                currentLevelIndex = currentLevelIndex,
            };
        }
    }
    public class MatchStateModel : StateModel<MatchStateData>
    {
    }

}
